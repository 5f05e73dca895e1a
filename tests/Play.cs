/*
 * Test helpers that reset shared game state, launch a scene through Program and step it frame by
 * frame, plus a local HTTP listener that serves ad files. Play.Start has to run before Said and
 * the other helpers, because it creates the captured writer and the scene objects they read. Tests
 * share static Global state, so parallel test runs are turned off. An AdServer's Url passed to
 * Start as adServer makes the network reachable and points the Canvas's LoadMyAd at that server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs a scene as the start builds it: a fresh launch, seeded, offline unless set up
/// otherwise, with the console captured.</summary>
static class Play
{
    /// <summary>
    /// Replaced on every Start. Said reads it and then empties it.
    /// </summary>
    public static StringWriter Out;

    public static void Start(string scene = "Game", int seed = 1, Action setup = null, string adServer = null)
    {
        // These statics persist between tests in one process, so each launch resets them first.
        Global.isFirst = true;
        Global.showMyAd = Global.gameOver = Global.pause = false;
        Global.deadNum = Global.score = 0;
        Time.time = 0;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "cube-game-tests");
        // Deleting saved data makes every launch behave as a first run.
        if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
        // With no server the game sees NotReachable and takes its offline path.
        Application.internetReachability = adServer == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityEngine.Random.InitState(seed);
        Console.SetOut(Out = new StringWriter());
        Program.Start(scene);
        // This is set after Program.Start, which creates the Canvas, and before the first Frame,
        // so the first ad request goes to the test server.
        if (adServer != null) Find("Canvas").GetComponent<LoadMyAd>().fileUrl = adServer;
        setup?.Invoke();
        Engine.Frame();
    }

    /// <summary>What was printed since the last call.</summary>
    public static string Said()
    {
        string s = Out.ToString();
        // Clearing the builder means the next call returns only text printed after this one.
        Out.GetStringBuilder().Clear();
        return s;
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Program.Command(c);
    }

    public static GameObject Find(string name) => Engine.Find(name);
    public static Transform T(string name) => Engine.Find(name).transform;
    /// <summary>
    /// Unlike Find, this returns every match, skipping inactive objects.
    /// </summary>
    public static GameObject[] All(string name) => Engine.objects.Where(o => o.name == name && o.activeInHierarchy).ToArray();

    public static string[] Children(string name) => Children(T(name));

    public static string[] Children(Transform t)
    {
        // Children are visited by index, so names come back in sibling order with inactive ones
        // dropped.
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeInHierarchy).Select(c => c.gameObject.name).ToArray();
    }

    public static void UntilGameOver()
    {
        // The 600-frame cap turns a game that never ends into a failed assertion instead of a
        // hang.
        for (int i = 0; i < 600 && !Global.gameOver; i++) Engine.Frame();
        Assert.True(Global.gameOver);
    }

    public static void Near(Vector3 expected, Vector3 actual)
    {
        // A precision of 1 compares values rounded to one decimal place.
        Assert.Equal(expected.x, actual.x, 1);
        Assert.Equal(expected.y, actual.y, 1);
        Assert.Equal(expected.z, actual.z, 1);
    }
}

/// <summary>An ad server on this machine for the tests: the files of stubs/adserver, with the list
/// given, or a 404 where the list is null.</summary>
sealed class AdServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public readonly List<string> Asked = new List<string>();

    public AdServer(string list)
    {
        // Port 0 asks the system for a free port. The probe is stopped so HttpListener can bind
        // that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/lv1/cube/";
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        string folder = Folder;
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext c = listener.GetContext();
                // Records path and query, added from the listener task.
                Asked.Add(c.Request.Url.PathAndQuery);
                string file = folder + c.Request.Url.AbsolutePath;
                // The list text becomes one byte per char. A null list yields a 404.
                byte[] body = file.EndsWith("sys_advertise.txt") ? list?.Select(ch => (byte)ch).ToArray()
                    : File.Exists(file) ? File.ReadAllBytes(file) : null;
                c.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) c.Response.OutputStream.Write(body);
                c.Response.Close();
            }
        });
    }

    /// <summary>The served folder, stubs/adserver.</summary>
    public static string Folder
    {
        get
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "adserver"))) root = Path.GetDirectoryName(root);
            return Path.Combine(root, "stubs", "adserver");
        }
    }

    public void Dispose() => listener.Stop();
}
