// Stand-in for the Unity engine's services: time, input, saved settings, the web, resources, physics
// shapes, rendering and audio. Devices print one line of what they would do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, time;
    }

    public enum KeyCode { LeftArrow, RightArrow }

    public static class Input
    {
        /// <summary>What the host holds down for the next frame: "mouse0", a button name or a KeyCode name.</summary>
        public static readonly HashSet<string> held = new HashSet<string>();
        public static bool GetMouseButtonDown(int button) => held.Contains("mouse" + button);
        public static bool GetButtonUp(string buttonName) => held.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key.ToString());
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Saved settings, kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

        static Dictionary<string, int> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Read().TryGetValue(key, out int v) ? v : 0;

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> d = Read();
            d[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, d.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cube-game");
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
        // The scene is cleared and rebuilt at the end of the frame.
        public static void LoadLevel(string name) => Engine.pending = name;
    }

    /// <summary>A real HTTP GET; a coroutine that yields it resumes once it is done.</summary>
    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly System.Threading.Tasks.Task<HttpResponseMessage> request;
        byte[] bytes;
        string failure;

        public WWW(string url) { request = http.GetAsync(url); }

        internal void Wait()
        {
            if (bytes != null || failure != null) return;
            try
            {
                HttpResponseMessage r = request.Result;
                if (r.IsSuccessStatusCode) bytes = r.Content.ReadAsByteArrayAsync().Result;
                else failure = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
        }

        public string error { get { Wait(); return failure; } }
        public string text { get { Wait(); return Encoding.UTF8.GetString(bytes ?? new byte[0]); } }
        public Texture2D texture { get { Wait(); return new Texture2D(bytes); } }
    }

    public class Texture2D : Object
    {
        readonly byte[] png;
        public int width, height;

        // The size is read from the PNG header.
        internal Texture2D(byte[] png)
        {
            this.png = png;
            if (png == null || png.Length < 24) return;
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
        }

        public byte[] EncodeToPNG() => png;
    }

    public class Sprite : Object
    {
        public Bounds bounds;

        // 100 pixels make one unit, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { bounds = new Bounds { size = new Vector3(rect.width / 100, rect.height / 100, 0) } };
    }

    public static class Resources
    {
        /// <summary>A Sprite from Resources/NAME.png beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (typeof(T) != typeof(Sprite) || !File.Exists(file)) return null;
            Texture2D t = new Texture2D(File.ReadAllBytes(file));
            return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0, 0)) as T;
        }
    }

    /// <summary>The sign-in and leaderboard service: sign-in answers success.</summary>
    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
        public static void ShowLeaderboardUI() => Console.WriteLine("[leaderboard] shown");
    }

    public class LocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public class Collider : Component
    {
        public bool isTrigger;
        /// <summary>The box's full size, centred on the object's position.</summary>
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class BoxCollider : Collider { }

    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public class ControllerColliderHit
    {
        public GameObject gameObject;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class MeshRenderer : Component
    {
        Material shared;
        bool own;

        // As in Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!own && shared != null) shared = new Material(shared);
                own = true;
                return shared;
            }
            set { shared = value; own = false; }
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => Console.WriteLine("[audio] " + clip.name);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("[audio] " + clip.name);
    }

    /// <summary>An animation with one event: once its object has been active for length seconds, the
    /// event's name is sent to the object.</summary>
    public class Animation : MonoBehaviour
    {
        public float length;
        public string eventName;
        float played;

        void Update()
        {
            if (played < length && (played += Time.deltaTime) >= length) gameObject.SendMessage(eventName);
        }
    }
}
