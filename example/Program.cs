// The example: plays Unity's part for the game. It builds the scene's objects in code, as Unity
// would load them from the scene, runs frames, and turns typed lines into the clicks and ball
// contacts that Unity would deliver, printing what changed on the screen after each line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Everything the game's scripts would find in a loaded scene is made here, and Main calls Build
/// before the first frame; Find then looks up what Build made, by object name or by component type
/// name.
/// </summary>
public static class Scene
{
    // Skin 0 is unlocked from the start; each other skin has one mission with a small target.
    static readonly (MissionTypes type, int target)[] Skins =
    {
        (MissionTypes.GamePlayed, 0), (MissionTypes.GamePlayed, 2), (MissionTypes.PerfectInOneGame, 3),
        (MissionTypes.PerfectInTotal, 5), (MissionTypes.ScoreInOneGame, 10), (MissionTypes.ScoreInTotal, 20),
        (MissionTypes.ConsecutivePerfect, 3), (MissionTypes.TotalBasket, 10),
    };

    static readonly string[] HiddenAtStart =
    {
        "ingameMenu", "endPanel", "skinPanel", "missionPupUp", "missionOpenPanel", "RateUsPanel",
        "androidPopUp", "iosPopUp", "cleanShotText", "ballFire",
    };

    static readonly List<GameObject> scripts = new List<GameObject>();

    /// <summary>
    /// Builds the scene: an object for each script and for each object its public fields name,
    /// named after the field; fields are set before Awake, UIManager's object wakes first.
    /// </summary>
    public static void Build(string prefsFile, string leaderboardHost)
    {
        // With no file named, PlayerPrefs keeps its values in memory only.
        if (prefsFile != null) PlayerPrefs.UseFile(prefsFile);
        scripts.Clear();
        UIManager ui = Script<UIManager>("UIManager");
        // The tryBtn object gets a Button, so that a typed "tryBtn click" reaches the listeners on
        // its onClick.
        ui.tryBtn.AddComponent<Button>();
        // Script fills only GameObject, Sprite and non-script Component fields, so this list and
        // the script fields set below are made here.
        ui.skinItems = new List<SkinGridItem>();
        for (int i = 0; i < Skins.Length; i++)
        {
            // The names skin0 to skin7 differ from the type name, so each item's fields get a
            // prefix; for example, a Sprite field f of skin3 becomes a sprite named skin3.f.
            SkinGridItem item = Script<SkinGridItem>("skin" + i);
            item.skinId = i;
            item.type = Skins[i].type;
            // Skin i takes its mission from Skins[i]; for example, skin 4 asks for ScoreInOneGame
            // with target 10.
            item.unlockValue = Skins[i].target;
            ui.skinItems.Add(item);
        }
        // Enumerable.Range(1, 3) yields 1, 2, 3, giving smallRow1 to smallRow3; the next line
        // gives bigRow1 to bigRow10.
        ui.smallRowList = Enumerable.Range(1, 3).Select(i => Script<Row>("smallRow" + i)).ToList();
        ui.bigRowList = Enumerable.Range(1, 10).Select(i => Script<Row>("bigRow" + i)).ToList();
        ui.yesterdayBestRow = Script<Row>("yesterdayBestRow");
        Script<ScoreManager>("ScoreManager");
        Script<SkinValues>("SkinValues");
        Script<GameManager>("GameManager");
        BoardManager board = Script<BoardManager>("BoardManager");
        board.leftPota = Hoop("leftPota", -2f);
        board.rightPota = Hoop("rightPota", 2f);
        Script<RateUs>("RateUs");
        Script<SocketTCP>("SocketTCP").server = leaderboardHost;
        Script<ServerLeaderboardManager>("ServerLeaderboardManager");
        Script<UnityMainThreadDispatcher>("UnityMainThreadDispatcher");
        Script<adController>("adController");
        // A first activation wakes each script, in creation order.
        foreach (GameObject go in scripts) go.SetActive(true);
        foreach (string name in HiddenAtStart) Find(name).SetActive(false);
        Script<Benchmark03>("Benchmark03").TheFont = new Font { name = "TheFont", material = new Material() };
    }

    /// <summary>
    /// Makes a hoop. Its parts get prefixed names such as leftPota.pota, and all five transforms
    /// are placed at (x, 3, 0), so Look shows leftPota at (-2, 3, 0). The collider goes on the
    /// object of the pota part.
    /// </summary>
    static Pota Hoop(string name, float x)
    {
        Pota pota = Script<Pota>(name);
        pota.pota.gameObject.AddComponent<BoxCollider2D>();
        foreach (Transform t in new[] { pota.transform, pota.pota.transform, pota.potaArka.transform, pota.potaOn.transform, pota.potaFile.transform })
            t.position = new Vector3(x, 3f, 0f);
        return pota;
    }

    /// <summary>An inactive object holding the script, with its unset public fields filled.</summary>
    static T Script<T>(string name) where T : MonoBehaviour
    {
        // The object starts inactive because AddComponent wakes a script at once on an active
        // object, which would run Awake before the loop below fills its fields.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        scripts.Add(go);
        T script = go.AddComponent<T>();
        // For example, Script<UIManager>("UIManager") names field objects plainly, as ingameMenu,
        // while Script<Pota>("leftPota") gives leftPota.pota.
        string prefix = name == typeof(T).Name ? "" : name + ".";
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            // Values already set by the script's own initializers are kept. Value-type fields box
            // to non-null, so they are skipped here too.
            if (field.GetValue(script) != null) continue;
            if (type == typeof(GameObject))
                field.SetValue(script, new GameObject(prefix + field.Name));
            else if (type == typeof(Sprite))
                field.SetValue(script, new Sprite { name = prefix + field.Name });
            else if (typeof(Component).IsAssignableFrom(type) && !typeof(MonoBehaviour).IsAssignableFrom(type))
                field.SetValue(script, new GameObject(prefix + field.Name).AddComponent(type));
        }
        return script;
    }

    /// <summary>The object with this name, else the one holding a component of the type so named.</summary>
    public static GameObject Find(string name) =>
        EngineLoop.Objects.FirstOrDefault(o => o.name == name)
        ?? EngineLoop.Objects.FirstOrDefault(o => o.GetComponents<Component>().Any(c => c.GetType().Name == name));
}

/// <summary>
/// Reads commands on a background thread while the main thread steps frames, runs one queued line
/// per frame and prints the screen's changes after each line.
/// </summary>
public static class Program
{
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Starts at zero, so the first frame's delta covers all the time since the stopwatch started,
    /// including Scene.Build.
    /// </summary>
    static TimeSpan lastFrame;

    public static void Main(string[] args)
    {
        // The first argument, if given, names the PlayerPrefs file.
        Scene.Build(args.Length > 0 ? args[0] : null, Environment.GetEnvironmentVariable("LEADERBOARD_HOST") ?? "127.0.0.1");
        Console.WriteLine("Game ready. Type NAME MEMBER [ARG...] or wait SECONDS, one a line.");
        // A baseline taken before any command, so the first printout shows only what the first
        // line changed.
        Dictionary<(GameObject, string), string> screen = Look();
        Queue<string> lines = new Queue<string>();
        bool ended = false;
        // ReadLine blocks, so reading on its own thread lets frames and coroutines keep running
        // while no input comes. The thread is a background thread, so it does not keep the process
        // alive.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lock (lines) lines.Enqueue(line);
            // The loop breaks only when input has ended and the queue is empty, so every line read
            // is run before quitting.
            lock (lines) ended = true;
        }) { IsBackground = true }.Start();
        while (true)
        {
            // One frame is stepped per pass, so at most one line runs each frame; with no line
            // waiting, the loop just keeps stepping.
            Frame();
            string line = null;
            lock (lines)
            {
                if (lines.Count > 0) line = lines.Dequeue();
                else if (ended) break;
            }
            if (line == null) continue;
            Execute(line);
            // Changes made by the frames between lines show up in the next printout.
            screen = PrintChanges(screen);
        }
        EngineLoop.Quit();
    }

    /// <summary>One frame, about sixty a second, with the real time since the last as its delta.</summary>
    static void Frame()
    {
        // With 16 ms of sleep, a frame takes about 17 ms, so deltaTime comes to about 0.017.
        Thread.Sleep(16);
        TimeSpan now = clock.Elapsed;
        EngineLoop.Step((float)(now - lastFrame).TotalSeconds);
        lastFrame = now;
    }

    static void Execute(string line)
    {
        // A null separator splits on whitespace, and runs of spaces yield no empty words.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // "wait 1.5" runs frames for 1.5 real seconds, about 90 frames. The invariant culture
        // makes "." the decimal point. A "wait" that fails to parse falls through and is looked up
        // as an object name.
        if (words[0] == "wait" && words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
        {
            TimeSpan until = clock.Elapsed + TimeSpan.FromSeconds(seconds);
            while (clock.Elapsed < until) Frame();
            return;
        }
        GameObject go = Scene.Find(words[0]);
        if (go == null)
        {
            Console.WriteLine("No object named " + words[0]);
            return;
        }
        // A line with only a name gets the member "", which matches nothing and is reported below.
        string member = words.Length > 1 ? words[1] : "";
        string[] args = words.Skip(2).ToArray();
        try
        {
            // A click on a button calls what its onClick holds.
            if (member == "click" && go.GetComponent<Button>() != null)
            {
                go.GetComponent<Button>().onClick.Invoke();
                return;
            }
            // The GameObject is searched first, then its components in the order they were added,
            // with Transform first; the first match wins.
            foreach (object target in new object[] { go }.Concat(go.GetComponents<Component>()))
            {
                // A method matches if it has at least as many parameters as there are arguments
                // and all the extra ones are optional. For example, "GameManager setBallOnFire
                // True" calls setBallOnFire(true).
                MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == member
                    && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
                if (method != null)
                {
                    method.Invoke(target, method.GetParameters().Select((p, i) => i < args.Length ? Value(args[i], p.ParameterType) : p.DefaultValue).ToArray());
                    return;
                }
                // A field is set only when exactly one argument is given, as in "adController
                // incentivizedAvailable False".
                FieldInfo field = target.GetType().GetField(member);
                if (field != null && args.Length == 1)
                {
                    field.SetValue(target, Value(args[0], field.FieldType));
                    return;
                }
            }
            Console.WriteLine(words[0] + " has no member " + member + " taking " + args.Length + " argument(s)");
        }
        catch (Exception e)
        {
            // Invoke wraps what a called method throws, so the inner message is printed; errors
            // from parsing an argument come unwrapped.
            Console.WriteLine((e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// Enums parse by member name, case-sensitive; everything else goes through ChangeType, so "3"
    /// gives an int 3 and "True" gives true.
    /// </summary>
    static object Value(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    /// <summary>What the screen shows: each object's visibility, place, texts, fills and sprites.</summary>
    static Dictionary<(GameObject, string), string> Look()
    {
        // Each key pairs an object with a suffix that is printed after its name: "" for
        // visibility, then " at", " text" and so on. For example, "leftPota at: (-2, 3, 0)".
        Dictionary<(GameObject, string), string> seen = new Dictionary<(GameObject, string), string>();
        foreach (GameObject go in EngineLoop.Objects)
        {
            seen[(go, "")] = go.activeSelf ? "shown" : "hidden";
            seen[(go, " at")] = go.transform.position.ToString();
            // Takes the first text found among UI Text, TextMeshPro and TextMesh.
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshPro>()?.text ?? go.GetComponent<TextMesh>()?.text;
            // Newlines are replaced so that each change prints on one line.
            if (text != null) seen[(go, " text")] = text.Replace("\n", " / ");
            Image image = go.GetComponent<Image>();
            if (image != null)
            {
                // The fill is rounded to at most two decimals; for example, 0.333 prints as 0.33.
                seen[(go, " fill")] = image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
                seen[(go, " sprite")] = image.sprite?.name ?? "none";
            }
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null) seen[(go, " color")] = sprite.color.ToString();
        }
        return seen;
    }

    static Dictionary<(GameObject, string), string> PrintChanges(Dictionary<(GameObject, string), string> before)
    {
        Dictionary<(GameObject, string), string> now = Look();
        foreach (KeyValuePair<(GameObject go, string what), string> item in now)
        {
            // An object not seen before is reported only as "appeared", without its other entries.
            if (!before.ContainsKey((item.Key.go, "")))
            {
                if (item.Key.what == "") Console.WriteLine("  " + item.Key.go.name + " appeared");
            }
            else if (!before.TryGetValue(item.Key, out string old) || old != item.Value)
            {
                Console.WriteLine("  " + item.Key.go.name + item.Key.what + ": " + item.Value);
            }
        }
        // The new snapshot becomes the baseline for the next line.
        return now;
    }
}
