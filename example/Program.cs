// The start: the engine's host part. It builds each scene from the game's classes (Unity would read
// them from scene files), runs the frames and reads typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a scene through Engine, then turns each typed line into held inputs, button clicks, runs
/// of frames or a printed report on one object.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Game");
        // Runs one frame before reading input, so every script on an active object has had Awake,
        // Start and one Update before the first command.
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null) Command(line);
    }

    /// <summary>
    /// Registers all five builders again on every call. A name not among them makes the dictionary
    /// lookup in Engine.Load throw KeyNotFoundException.
    /// </summary>
    public static void Start(string scene)
    {
        Engine.scenes["Game"] = Game;
        Engine.scenes["Basics"] = () => Obj("Basics").AddComponent<Basics>().Set(b => { b.cubeA = Obj("cubeA").transform; b.cubeB = Obj("cubeB", new Vector3(3, 0, 0)).transform; });
        Engine.scenes["Sequences"] = () => Obj("Sequences").AddComponent<Sequences>().target = Obj("target").transform;
        Engine.scenes["Jump"] = () => Obj("player", new Vector3(0, 1, 0)).AddComponent<Jump>();
        Engine.scenes["Jumper"] = () => Obj("player").AddComponent<Jumper>();
        Engine.Load(scene);
    }

    public static void Command(string line)
    {
        // Splits into at most two parts, so "show Main Camera" keeps "Main Camera" whole. A blank
        // line gives no parts, so FirstOrDefault returns null and the line is skipped without
        // running a frame.
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        switch (w.FirstOrDefault())
        {
            case null:
                return;
            case "tap":
                // Engine.Frame clears Input.held at its end, so each name is held for exactly one
                // frame and "mouse0" and "Fire1" arrive in separate frames.
                Input.held.Add("mouse0");
                Engine.Frame();
                Input.held.Add("Fire1");
                Engine.Frame();
                return;
            case "left":
            case "right":
                Input.held.Add(w[0] == "left" ? "LeftArrow" : "RightArrow");
                Engine.Frame();
                return;
            case "click" when w.Length > 1:
                // Find matches only objects that are active in the hierarchy. Listeners are
                // invoked directly, and the frame runs whether or not a button was found.
                Button b = Engine.Find(w[1])?.GetComponent<Button>();
                if (b == null) Console.WriteLine("no active button " + w[1]);
                else b.onClick.Invoke();
                Engine.Frame();
                return;
            // Invariant culture parses "0.5" the same way on every locale, and text that does not
            // parse falls through to the help text. The frame count is seconds times 60, rounded:
            // 0.5 gives 30 frames, 0.01 gives round(0.6) = 1, and a negative value gives none.
            case "wait" when w.Length > 1 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s):
                for (int i = 0; i < Math.Round(s * 60); i++) Engine.Frame();
                return;
            case "show" when w.Length > 1:
                Transform t = Engine.Find(w[1])?.transform;
                if (t == null) Console.WriteLine("no active object " + w[1]);
                else Console.WriteLine(w[1] + " position " + t.position + " rotation " + t.localEulerAngles + " scale " + t.localScale + " children ["
                    + string.Join(", ", Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeInHierarchy).Select(c => c.gameObject.name)) + "]");
                return;
            // Also reached by click, wait or show without an argument. No frame runs in this case.
            default:
                Console.WriteLine("commands: tap, left, right, click NAME, wait SECONDS, show NAME");
                return;
        }
    }

    /// <summary>
    /// The object starts at the origin, so SetParent's world-keeping changes nothing and the
    /// position set next is relative to the parent. Activity is set last because AddComponent wakes
    /// scripts only on active objects. Scripts added later to an inactive object sleep until it is
    /// activated.
    /// </summary>
    static GameObject Obj(string name, Vector3 position = default, Transform parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent);
        g.transform.localPosition = position;
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Returns the same object after running the action, so a component can be created and filled
    /// in one expression.
    /// </summary>
    static T Set<T>(this T o, Action<T> set)
    {
        set(o);
        return o;
    }

    static Button Btn(string name, Transform parent, bool active = true) => Obj(name, default, parent, active).AddComponent<Button>();

    /// <summary>
    /// Scripts added to an active object get Awake inside AddComponent, before their Set action
    /// fills their fields. Start waits for the first Engine.Frame, by which time the whole scene is
    /// built, including the UI fields assigned below.
    /// </summary>
    static void Game()
    {
        GameObject cam = Obj("Main Camera", new Vector3(0, 6, -6));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        FollowTarget follow = cam.AddComponent<FollowTarget>();

        GameObject player = Obj("Player", new Vector3(0, 1, 0));
        player.tag = "Man";
        // Engine's overlap test treats a CharacterController like a trigger, so this 0.6 by 1 by
        // 0.6 box is what meets the star and cube triggers.
        player.AddComponent<CharacterController>().size = new Vector3(0.6f, 1, 0.6f);
        follow.target = player.transform;
        player.AddComponent<RandomPlayer>().Set(r =>
        {
            r.follow = follow;
            r.players = Enumerable.Range(0, 4).Select(i => Obj("player_" + i, default, player.transform, false)).ToArray();
        });

        Material[] mats = { new Material { name = "red", color = new Color(1, 0, 0) }, new Material { name = "green", color = new Color(0, 1, 0) }, new Material { name = "blue", color = new Color(0, 0, 1) } };
        // Prefab takes the object out of Engine.objects, so it is never updated, found or touched.
        // Only copies made by Instantiate join the scene.
        GameObject star = Engine.Prefab(Obj("star"));
        star.tag = "Star";
        star.AddComponent<BoxCollider>().Set(c => { c.isTrigger = true; c.size = new Vector3(0.6f, 0.6f, 0.6f); });
        GameObject popup = Engine.Prefab(Obj("scoreTxt"));
        popup.AddComponent<RemoveTxt>().numList = "0123456789+".Select(ch => Engine.Prefab(Obj(ch.ToString())).Set(d =>
            d.AddComponent<SpriteRenderer>().sprite = new Sprite { bounds = new Bounds { size = new Vector3(0.18f, 0.25f, 0) } })).ToArray();

        // UICtrl is woken here while its fields are still null. They are filled only after
        // GameCtrl is set up below.
        UICtrl ui = Obj("Canvas").AddComponent<UICtrl>();
        player.AddComponent<GameCtrl>().Set(g =>
        {
            g.firstCube = Obj("firstCube", new Vector3(0, -0.5f, -5));
            // Three cube prefabs, 4, 3 and 2 wide, whose child is the collider tagged Cube.
            g.cubeList = new[] { 2, 3, 4 }.Select(width =>
            {
                // The root holds BodySize with the width, and its child "body" carries the
                // Cube-tagged trigger box, sized width by 2 by 1. Prefab walks the hierarchy, so
                // it removes both.
                GameObject cube = Obj("cube");
                cube.AddComponent<BodySize>().body_x = width;
                GameObject body = Obj("body", default, cube.transform);
                body.tag = "Cube";
                body.AddComponent<BoxCollider>().Set(c => { c.isTrigger = true; c.size = new Vector3(width, 2, 1); });
                body.AddComponent<MeshRenderer>();
                body.AddComponent<ChangeColor>().matList = mats;
                return Engine.Prefab(cube);
            }).ToArray();
            g.roadPrefab = Engine.Prefab(Obj("road"));
            g.propPrefab = star;
            g.starEffPrefab = Engine.Prefab(Obj("starEff"));
            g.imgScorePrefab = popup;
            g.ui = ui;
            g.jumpClip = new AudioClip { name = "jump" };
            g.deadClip = new AudioClip { name = "dead" };
            g.propClip = new AudioClip { name = "prop" };
        });

        Transform canvas = ui.transform;
        ui.goBtn = Btn("go", canvas);
        ui.rateBtn = Btn("rate", canvas);
        ui.topBtn = Btn("top", canvas);
        ui.logoImg = Obj("logo", default, canvas).AddComponent<Image>();
        ui.numList = Enumerable.Range(0, 10).Select(i => Engine.Prefab(Obj(i.ToString())).Set(d =>
            d.AddComponent<Image>().rectTransform.sizeDelta = new Vector2(30, 40))).ToArray();
        ui.scorePanle = Obj("scorePanel", default, canvas);
        ui.pos1 = Obj("pos1", new Vector3(-20, 300, 0), ui.scorePanle.transform).transform;
        // The panel starts inactive, so scripts added to it below get no Awake until it is
        // activated.
        ui.overPanle = Obj("overPanel", default, canvas, false);
        ui.overPanle.AddComponent<OverP>().ui = ui;
        ui.overPanle.AddComponent<Animation>().Set(a => { a.length = 1; a.eventName = "aniOver"; });
        ui.pos_1 = Obj("pos_1", new Vector3(0, 100, 0), ui.overPanle.transform).transform;
        ui.pos_2 = Obj("pos_2", new Vector3(0, -100, 0), ui.overPanle.transform).transform;
        ui.clickClip = new AudioClip { name = "click" };
        ui.selfadUI = Obj("selfAd", default, canvas, false);
        canvas.gameObject.AddComponent<LoadMyAd>().Set(ad =>
        {
            ad.ui = ui;
            ad.img = Btn("ad", ui.selfadUI.transform);
            ad.img.gameObject.AddComponent<Image>();
            ad.close = Btn("close", ui.selfadUI.transform);
            ad.fileUrl = "http://127.0.0.1:8000/lv1/cube/";
        });

        GameObject audio = Obj("AudioManager");
        // The AudioSource is added before AudioManager, whose Play looks it up with GetComponent.
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioManager>().clips = new[] { new AudioClip { name = "bg" } };
    }
}
