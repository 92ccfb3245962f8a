/*
 * Builds a small scene entirely in code, then drives it from standard input until the input ends
 * or a line reads quit. Build fills the static fields below, and Command and Show read them, so
 * Build must run first, which Main does. Some commands call game scripts directly (start,
 * dropdown, digits, phone), others feed Engine's frame loop (wait, mouse, left, right), and show
 * prints what that loop has produced. Game time moves only through Engine.Frame, 0.02 seconds per
 * call.
 */
using System;
using System.Linq;
using System.Reflection;
using FMODUnity;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part: builds the scene as the editor would have set it, then plays it from
/// commands read on standard input, one a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// Handles into the built scene, assigned only by Build and read by Command and Show; they stay
    /// null until Build runs.
    /// </summary>
    public static GameObject Sky, StartingRoot, GameOverScreen;
    public static StartGameButton StartButton;
    public static LineRenderer ShadowLine;
    public static DropdownSample Dropdowns;
    public static TMP_Dropdown PlainDropdown, PlaceholderDropdown;
    public static TMP_DigitValidator DigitValidator;
    public static TMP_PhoneNumberValidator PhoneValidator;

    public static void Main()
    {
        Build();
        string line;
        // An empty line does not end the loop: it splits into no words and falls to the help text
        // in Command. Trim lets " quit " end it too.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line);
            Command(line);
        }
    }

    public static void Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "start":
                StartButton.StartGame();
                break;
            case "wait":
                // The count is parsed again on each pass; at 0.02 seconds a frame, wait 50
                // advances one second of game time. A missing count throws, and wait 0 runs no
                // frame.
                for (var frame = 0; frame < int.Parse(words[1]); frame++)
                {
                    Engine.Frame();
                }
                break;
            case "mouse":
                // Screen pixels as Engine takes them: with the camera still at (0, 10, -10) and
                // orthographic size 5, mouse 600 500 points at world x 1, y 10.
                Engine.MoveMouse(int.Parse(words[1]), int.Parse(words[2]));
                break;
            case "left":
            case "right":
                // Press only marks the button; the frame run right after is the one that reads it,
                // and Frame clears it at its end, so each command is one click.
                Engine.Press(words[0] == "left" ? 0 : 1);
                Engine.Frame();
                break;
            case "show":
                Show();
                break;
            case "dropdown":
                // The placeholder dropdown starts at -1 from Build; both values are set before the
                // click handler reads them, and its result is read back from the text component on
                // the same object.
                PlainDropdown.value = int.Parse(words[1]);
                PlaceholderDropdown.value = int.Parse(words[2]);
                Dropdowns.OnButtonClick();
                Console.WriteLine(Dropdowns.GetComponent<TextMeshProUGUI>().text);
                break;
            case "digits":
            case "phone":
                var text = "";
                var caret = 0;
                // Each character of TEXT goes to the chosen validator with text and caret passed
                // by reference, so the validator alone builds the result; the cast to the shared
                // base type lets one expression pick either validator. Without TEXT nothing is fed
                // and this prints text "" caret 0.
                foreach (var ch in words.ElementAtOrDefault(1) ?? "")
                {
                    (words[0] == "digits" ? (TMP_InputValidator)DigitValidator : PhoneValidator).Validate(ref text, ref caret, ch);
                }
                Console.WriteLine($"text \"{text}\" caret {caret}");
                break;
            default:
                Console.WriteLine("commands: start, wait N, mouse X Y, left, right, show, dropdown A B, digits TEXT, phone TEXT, quit");
                break;
        }
    }

    static void Show()
    {
        var manager = RootManager.rootDaddy;
        Console.WriteLine($"camera {Camera.main.transform.position}, sky scale {Sky.transform.localScale}");
        // Only active objects count, so the inactive runner prefab and the starting root while
        // inactive are left out. Numbers follow Engine's object order, so a root's number can
        // shift once an earlier root's object is removed.
        var roots = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<RootControl>()).Where(root => root != null).ToList();
        foreach (var root in roots)
        {
            var line = root.GetComponent<LineRenderer>();
            var target = root.RootTargeter.spriteRenderer;
            // Hidden when the target's renderer is disabled, highlighted when its sprite is the
            // very HighlightSprite object, plain otherwise.
            var look = !target.enabled ? "hidden" : target.sprite == root.RootTargeter.HighlightSprite ? "highlighted" : "plain";
            Console.WriteLine($"root {roots.IndexOf(root) + 1}: {root.rootState}, tip {root.transform.position}, {line.positionCount} points, "
                + $"width {line.startWidth:F3} to {line.endWidth:F3}, material {line.material.GetColor("_Color")}, "
                + $"line {line.startColor} to {line.endColor}, target {look}");
        }
        // If the current root's control is not among the active roots listed, IndexOf gives -1 and
        // this prints root 0.
        var current = manager.currentRoot == null ? "none" : "root " + (roots.IndexOf(manager.currentRoot.rootControl) + 1);
        Console.WriteLine($"live roots {manager.roots.Count}, current {current}, score {manager.Score}");
        Console.WriteLine("chunks at " + string.Join(" ", manager.levelChunkManager.GetChunks().Select(chunk => chunk.transform.position)));
        Console.WriteLine("game over: " + (GameOverScreen.activeSelf ? GameOverScreen.GetComponent<TextMeshProUGUI>().text : "no"));
        // Sized to the line's point count so GetPositions copies every point.
        var shadow = new Vector3[ShadowLine.positionCount];
        ShadowLine.GetPositions(shadow);
        Console.WriteLine("shadow line " + string.Join(" ", shadow));
    }

    /// <summary>
    /// The scene as the editor would have set it. The singletons are cleared first, as a new play
    /// session starts clean.
    /// </summary>
    public static void Build()
    {
        // GameManager's Awake keeps an existing gameDaddy, so without clearing it a second Build
        // would keep the manager of the first scene, whose objects Reset has dropped.
        Engine.Reset();
        RootManager.rootDaddy = null;
        GameManager.gameDaddy = null;

        // Camera.main finds this camera by its MainCamera tag, and Engine's mouse mapping goes
        // through Camera.main.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, -10);

        Sky = new GameObject("Sky");
        Sky.transform.position = new Vector3(0, 10, 0);
        var skyMove = Sky.AddComponent<SkyMove>();
        skyMove.ScaleMod = 1.1f;
        skyMove.ScaleTime = 2;

        GameOverScreen = new GameObject("Game Over");
        // Hidden until GameManager.EndOfGame turns it on and writes the score into its text.
        GameOverScreen.SetActive(false);
        GameOverScreen.AddComponent<TextMeshProUGUI>();
        // AddComponent has already run Awake before the field is set; that is enough, as only
        // EndOfGame reads it.
        new GameObject("GameManager").AddComponent<GameManager>().gameOverScreen = GameOverScreen;

        var chunkManager = new GameObject("LevelChunkManager").AddComponent<LevelChunkManager>();
        // Matches Chunk's ten-unit height: with this manager at the origin, the first chunk sits
        // at y 0 with its exit at y -5, and the next at y -10.
        chunkManager.chunkHeight = 10;
        chunkManager.prefabCollection = ScriptableObject.CreateInstance<PrefabCollectionSettings>();
        // Each new chunk is one of these two, picked by gameDaddy.rand.Next(2).
        chunkManager.prefabCollection.prefabs = new[] { Chunk("Chunk", false), Chunk("Rock Chunk", true) };

        var rootManager = new GameObject("RootManager").AddComponent<RootManager>();
        rootManager.levelChunkManager = chunkManager;
        rootManager.runnerPrefab = Runner();
        StartingRoot = Object.Instantiate(rootManager.runnerPrefab, new Vector3(0, 4, 0), Quaternion.identity);
        // Prefab leaves the runner inactive, but the clone is active and awake at once here, so it
        // is switched off again; inactive, it gets no Start, Update or contacts.
        StartingRoot.SetActive(false);

        StartButton = new GameObject("Canvas").AddComponent<StartGameButton>();
        // The button's own object serves as its canvas.
        StartButton.Canvas = StartButton.gameObject;
        StartButton.TargetCameraPos = new Vector3(0, 0, -10);
        StartButton.TransitionTime = 1;
        StartButton.StartingRoot = StartingRoot;
        StartButton.Sky = Sky;
        StartButton.SkyPos = new Vector3(0, 0, 0);

        var titleLine = new GameObject("Title Line").AddComponent<LineRenderer>();
        titleLine.transform.position = new Vector3(0, 12, 0);
        titleLine.positionCount = 3;
        titleLine.SetPositions(new[] { new Vector3(-2, 0, 0), new Vector3(0, -1, 0), new Vector3(2, 0.5f, 0) });
        var shadow = new GameObject("Shadow");
        shadow.transform.position = titleLine.transform.position;
        var mimic = shadow.AddComponent<MimicLineRenderer>();
        mimic.ThisLine = ShadowLine = shadow.AddComponent<LineRenderer>();
        mimic.TargetLine = titleLine;
        mimic.Offset = new Vector3(0.1f, -0.1f, 0);

        var sample = new GameObject("Dropdown Sample");
        Dropdowns = sample.AddComponent<DropdownSample>();
        // These fields are private, hence reflection. Both dropdowns sit on one object, so
        // GetComponent<TMP_Dropdown> would only find the first; each is kept in its own static
        // field.
        Set(Dropdowns, "text", sample.AddComponent<TextMeshProUGUI>());
        Set(Dropdowns, "dropdownWithoutPlaceholder", PlainDropdown = sample.AddComponent<TMP_Dropdown>());
        Set(Dropdowns, "dropdownWithPlaceholder", PlaceholderDropdown = sample.AddComponent<TMP_Dropdown>());
        PlaceholderDropdown.value = -1;
        DigitValidator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
        PhoneValidator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
    }

    /// <summary>
    /// Inactive, so components added to it get no Awake and it takes no part in frames.
    /// </summary>
    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    /// <summary>
    /// The position is world space, set before parenting; with prefabs built at the origin it is
    /// also the offset the child keeps when a clone is placed elsewhere.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var child = new GameObject(name);
        child.transform.position = position;
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Ten units high around its position, with the exit across its bottom.
    /// </summary>
    static GameObject Chunk(string name, bool rock)
    {
        var chunk = Prefab(name);
        var exit = Child(chunk, "Exit", new Vector3(0, -5, 0));
        exit.tag = "exitTrigger";
        var exitBox = exit.AddComponent<BoxCollider2D>();
        exitBox.size = new Vector2(10, 0.2f);
        exitBox.isTrigger = true;
        if (rock)
        {
            // A solid box, not a trigger, one unit above the chunk's centre, so touching it is a
            // collision rather than a trigger contact.
            Child(chunk, "Rock", new Vector3(0, 1, 0)).AddComponent<BoxCollider2D>().size = new Vector2(3, 0.5f);
        }
        return chunk;
    }

    static GameObject Runner()
    {
        var runner = Prefab("Root");
        runner.tag = "Player";
        var line = runner.AddComponent<LineRenderer>();
        line.startWidth = 0.1f;
        line.endWidth = 0.05f;
        runner.AddComponent<EdgeCollider2D>().enabled = false;
        runner.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
        var control = runner.AddComponent<RootControl>();
        // Starting either sound only logs "sound: " and its path.
        Set(control, "cutSound", new EventReference { Path = "event:/Cut" });
        Set(control, "splitSound", new EventReference { Path = "event:/Split" });
        var selector = runner.AddComponent<RootSelector>();
        // normalRoot is the very material the line draws with, while highlightRoot is a separate
        // one.
        selector.normalRoot = line.material = new Material();
        selector.highlightRoot = new Material();
        var target = Child(runner, "Target", runner.transform.position);
        control.RootTargeter = target.AddComponent<RootTargeter>();
        control.RootTargeter.spriteRenderer = target.AddComponent<SpriteRenderer>();
        control.RootTargeter.spriteRenderer.sprite = new Sprite();
        control.RootTargeter.HighlightSprite = new Sprite();
        control.RootTargeter.HighlightColor = new Color(1, 1, 0);
        return runner;
    }

    // Private serialized fields, set the way the scene would set them.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
