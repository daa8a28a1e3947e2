/*
 * Starts a game session from a seed, then turns each text line into simulated input, a button
 * press or a text dump of the current state. Start resets the engine loop and every mutable static
 * reference in the game's assembly, seeds Unity's random generator, builds the scene through
 * SceneBuilder and runs three loop steps. Execute splits a line into words and dispatches it: key,
 * tap, hold and swipe set Input's key or touch state for some frames and then clear it, click
 * presses a shown button, and show prints the screen, texts, buttons and map or totals. Any error
 * becomes a returned string, so the session goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Does the host's part that Unity does for a loaded scene: builds the scene, runs the frame loop
/// and turns text commands (one a line: wait, key, swipe, tap, hold, click, show, quit) into input,
/// clicks and views.
/// </summary>
public class Host
{
    /// <summary>
    /// The builder that made the scene; its public fields reach every object Build created.
    /// </summary>
    public SceneBuilder Scene;

    /// <summary>
    /// MapText prints from the player's row plus RowsAhead down to its row minus RowsBehind, 12
    /// rows in all: with the player on row 20, rows 28 down to 17.
    /// </summary>
    public const int RowsAhead = 8, RowsBehind = 3;

    /// <summary>
    /// The loop and the statics are reset before Build, because ResetGameStatics nulls every
    /// mutable static reference and would otherwise wipe what the new objects register. The seed is
    /// set before Build, so random calls made while building and in the first frames follow it.
    /// </summary>
    public static Host Start(int seed)
    {
        EngineLoop.Reset();
        ResetGameStatics();
        UnityEngine.Random.InitState(seed);
        Host host = new Host { Scene = new SceneBuilder() };
        host.Scene.Build();
        // Three loop steps let the new objects' start code run, such as Main's showing of the
        // start screen, before the first Show.
        EngineLoop.Run(3);
        return host;
    }

    /// <summary>
    /// A start in the same process begins as a new process would: the game's singletons and caches
    /// (static, non-readonly references such as GameAnalytics, Bank, Language texts) are dropped and
    /// made again on first use, so saved data is read afresh.
    /// </summary>
    static void ResetGameStatics()
    {
        // DeclaredOnly limits each type to its own statics; a base type's statics are cleared when
        // the loop reaches that base type.
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (Type type in typeof(Main).Assembly.GetTypes())
        {
            // Compiler-made types and open generic types are skipped; an open generic type has no
            // static storage of its own to set.
            if (type.IsDefined(typeof(CompilerGeneratedAttribute), false) || type.ContainsGenericParameters)
                continue;
            foreach (FieldInfo f in type.GetFields(all))
            {
                // Only writable reference fields are nulled: readonly and const fields stay,
                // value-typed fields keep their numbers and flags, and names with '<'
                // (compiler-made backing fields) are passed over.
                if (!f.IsInitOnly && !f.IsLiteral && !f.FieldType.IsValueType && !f.Name.Contains("<"))
                    f.SetValue(null, null);
            }
        }
    }

    /// <summary>Runs one command line; its output (or error) is returned, the host goes on.</summary>
    public string Execute(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the gaps:
        // "  key  W 3 " gives key, W, 3. A null line counts as empty.
        string[] p = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # give no output and run no frames, so scripts can
        // hold comments.
        if (p.Length == 0 || p[0].StartsWith("#"))
            return "";
        try
        {
            switch (p[0].ToLowerInvariant())
            {
                case "wait": EngineLoop.Run(Count(p, 1, 1)); return "";
                case "key": return Key(p);
                case "swipe": return Swipe(p.Length > 1 ? p[1] : "");
                case "tap": Touches(0, TouchPhase.Began, TouchPhase.Ended); return "";
                case "hold": Touches(Count(p, 1, 30), TouchPhase.Began, TouchPhase.Stationary, TouchPhase.Ended); return "";
                case "click": return Click(string.Join(" ", p.Skip(1)));
                case "show": return Show();
                // Quit does nothing here; Program's read loop sees the line and stops after
                // Execute returns.
                case "quit": return "";
                default: return "unknown command: " + p[0] + " (wait N, key W|A|S|D|Space N, swipe up|down|left|right, tap, hold N, click NAME, show, quit)";
            }
        }
        catch (Exception e)
        {
            // Clearing input keeps a key or touch set before the failure from staying held into
            // the next command; the text names the exception, as in "error: ArgumentException: not
            // a count: x".
            Input.Clear();
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
    }

    /// <summary>
    /// Reads p[i] as a count, or returns dflt when the line has no such word. A non-number or a
    /// negative number throws, so "hold -2" prints "error: ArgumentException: not a count: -2".
    /// </summary>
    static int Count(string[] p, int i, int dflt)
    {
        int n;
        if (p.Length <= i)
            return dflt;
        if (!int.TryParse(p[i], out n) || n < 0)
            throw new ArgumentException("not a count: " + p[i]);
        return n;
    }

    /// <summary>
    /// Enum.TryParse with ignoreCase lets "space" or "w" name KeyCode.Space or KeyCode.W. The
    /// scheme is set to keyboard first, then the key is held for N loop steps (default 1) and
    /// released with one more frame, so the release is seen: "key W 5" is five steps down and one
    /// frame up.
    /// </summary>
    string Key(string[] p)
    {
        if (p.Length < 2)
            return "usage: key W|A|S|D|Space N";
        KeyCode key;
        if (!Enum.TryParse(p[1], true, out key))
            return "unknown key: " + p[1];
        if (Main.Instance != null)
            Main.Instance.controlScheme = Main.ControlScheme.KEYBOARD;
        Input.SetKey(key, true);
        EngineLoop.Run(Count(p, 2, 1));
        Input.SetKey(key, false);
        EngineLoop.Frame();
        return "";
    }

    /// <summary>
    /// Every touch helper goes through here: one finger, id 0, in one phase, then exactly one
    /// frame.
    /// </summary>
    void Touch(Vector2 position, TouchPhase phase)
    {
        Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = position, phase = phase });
        EngineLoop.Frame();
    }

    Vector2 Centre { get { return new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f); } }

    void TouchScheme()
    {
        if (Main.Instance != null)
            Main.Instance.controlScheme = Main.ControlScheme.TOUCH;
    }

    /// <summary>Began, then `middleFrames` frames of the middle phase, then the end phase, then no touch.</summary>
    void Touches(int middleFrames, TouchPhase first, params TouchPhase[] rest)
    {
        TouchScheme();
        Touch(Centre, first);
        // Only a two-phase rest has a middle phase, so tap ignores its middleFrames of 0 and takes
        // three frames (Began, Ended, no touch), while "hold 30" takes 33.
        if (rest.Length == 2)
            for (int i = 0; i < middleFrames; i++)
                Touch(Centre, rest[0]);
        Touch(Centre, rest[rest.Length - 1]);
        Input.SetTouches();
        EngineLoop.Frame();
    }

    /// <summary>
    /// A swipe covers a fifth of the screen's height or width in six equal Moved steps, then Ended
    /// at the far point and a frame with no touch. On a 1080-pixel-high screen "swipe up" moves 216
    /// pixels, 36 per step, over nine frames. An unknown direction sends no input.
    /// </summary>
    string Swipe(string dir)
    {
        Vector2 d;
        switch (dir.ToLowerInvariant())
        {
            case "up": d = new Vector2(0, UnityEngine.Screen.height / 5f); break;
            case "down": d = new Vector2(0, -UnityEngine.Screen.height / 5f); break;
            case "left": d = new Vector2(-UnityEngine.Screen.width / 5f, 0); break;
            case "right": d = new Vector2(UnityEngine.Screen.width / 5f, 0); break;
            default: return "usage: swipe up|down|left|right";
        }
        TouchScheme();
        const int steps = 6;
        Touch(Centre, TouchPhase.Began);
        for (int i = 1; i <= steps; i++)
            Touch(Centre + d * (i / (float)steps), TouchPhase.Moved);
        Touch(Centre + d, TouchPhase.Ended);
        Input.SetTouches();
        EngineLoop.Frame();
        return "";
    }

    /// <summary>
    /// A button counts only if it exists, its object is active in the hierarchy, and the component
    /// is enabled and interactable.
    /// </summary>
    static bool Shown(Button b)
    {
        return b != null && b.gameObject.activeInHierarchy && b.enabled && b.interactable;
    }

    /// <summary>None while an ad plays: it covers the screen, as on a phone.</summary>
    public List<Button> ShownButtons()
    {
        if (Services.AdNetwork.IsShowing)
            return new List<Button>();
        return UnityEngine.Object.FindObjectsOfType<Button>().Where(Shown).ToList();
    }

    static IEnumerable<string> ShownGuiButtons()
    {
        return Services.AdNetwork.IsShowing ? Enumerable.Empty<string>() : GUI.LastButtons;
    }

    /// <summary>Presses a shown UI button by its GameObject name, or a GUI button by its text.</summary>
    public string Click(string name)
    {
        // An exact GameObject name wins over a case-insensitive match, so "play" still finds Play.
        // UI buttons are tried before GUI buttons, whose texts must match exactly.
        Button b = ShownButtons().FirstOrDefault(x => x.gameObject.name == name)
            ?? ShownButtons().FirstOrDefault(x => string.Equals(x.gameObject.name, name, StringComparison.OrdinalIgnoreCase));
        if (b != null)
        {
            b.Click();
            EngineLoop.Frame();
            return "";
        }
        if (ShownGuiButtons().Contains(name))
        {
            GUI.Click(name);
            EngineLoop.Frame();
            return "";
        }
        // When nothing matches, no frame runs.
        return "no button " + name;
    }

    /// <summary>The view: screen, visible texts, clickable buttons and, in game, the map.</summary>
    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        MenuFlow.Screen screen = MenuFlow.Instance.GetCurrentScreen();
        sb.Append("screen: ").Append(screen).Append('\n');
        foreach (string t in VisibleTexts())
            sb.Append("  ").Append(t).Append('\n');
        sb.Append("buttons: ").Append(string.Join(", ", ShownButtons().Select(b => b.gameObject.name).Concat(ShownGuiButtons()))).Append('\n');
        // The map is printed only on the in-game screen and the two continue screens; menus get
        // the coin balance and best score instead.
        if (screen == MenuFlow.Screen.InGame || screen == MenuFlow.Screen.Continue || screen == MenuFlow.Screen.ContinueResume)
            sb.Append(MapText());
        else
            sb.Append("coins: ").Append(Bank.GetInstance().GetCoinBalance())
              .Append("  best: ").Append(GameAnalytics.GetInstance().bestScore).Append('\n');
        return sb.ToString();
    }

    /// <summary>
    /// Lists "objectName: text" for each non-empty text on an active object, then GUI labels. A
    /// legacy Text must also be enabled; TextMeshProUGUI and TextMesh count whatever their enabled
    /// flag.
    /// </summary>
    public List<string> VisibleTexts()
    {
        List<string> texts = new List<string>();
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            string text = null;
            if (c is Text)
                text = ((Text)c).enabled ? ((Text)c).text : null;
            else if (c is TextMeshProUGUI)
                text = ((TextMeshProUGUI)c).text;
            else if (c is TextMesh)
                text = ((TextMesh)c).text;
            // A label sharing its object with a disabled image (an icon) is hidden with it.
            Image icon = c.GetComponent<Image>();
            if (!string.IsNullOrEmpty(text) && c.gameObject.activeInHierarchy && (icon == null || icon.enabled))
                texts.Add(c.gameObject.name + ": " + text.Replace("\n", " / "));
        }
        foreach (string label in GUI.LastLabels)
            texts.Add("label: " + label);
        return texts;
    }

    /// <summary>Rows from RowsAhead above the player down to RowsBehind below it, top row first.</summary>
    public string MapText()
    {
        MapGeneration map = MapGeneration.Instance;
        Player player = Player.Instance;
        Tile here = player != null ? player.GetCurrentTile() : null;
        if (map == null || here == null)
            return "map: (no player tile)\n";
        StringBuilder sb = new StringBuilder();
        // Row numbers grow up the map, so counting down prints the top row first; each row starts
        // with its number right-aligned in four characters.
        for (int r = here.r + RowsAhead; r >= here.r - RowsBehind; r--)
        {
            sb.Append(r.ToString().PadLeft(4)).Append(' ');
            for (int c = 0; c < map.Columns; c++)
                sb.Append(TileChar(map.GetTileFromPosition(c, r), here));
            sb.Append('\n');
        }
        // Edge is the player's row minus the map's first row: on row 30 with FirstRowIndex 25 it
        // reads "edge: 5 rows behind". Shield, super size and dead appear only when they hold.
        sb.Append("coins: ").Append(Bank.GetInstance().GetCoinBalance())
          .Append("  distance: ").Append(player.GetDistanceReached())
          .Append("  best: ").Append(GameAnalytics.GetInstance().bestScore)
          .Append("  edge: ").Append(here.r - map.FirstRowIndex).Append(" rows behind")
          .Append(player.HasShield() ? "  shield" : "").Append(player.IsSuperSized() ? "  super size" : "")
          .Append(player.Alive ? "" : "  dead").Append('\n');
        return sb.ToString();
    }

    /// <summary>
    /// Priority: a missing, inactive or not-in-world tile is blank; the player's tile is P, or @
    /// with a bomb on it; then any entity, a bomb, an item, and last the tile type. Unlisted
    /// entities, items and tile types print E, i and '.'.
    /// </summary>
    static char TileChar(Tile t, Tile playerTile)
    {
        if (t == null || !t.gameObject.activeInHierarchy || !t.existsInWorld)
            return ' ';
        if (t == playerTile)
            return t.GetBomb() != null ? '@' : 'P';
        GameObject e = t.GetEntity();
        if (e != null)
        {
            if (e.GetComponent<Player>() != null) return 'P';
            if (e.GetComponent<Blocker>() != null) return 'B';
            if (e.GetComponent<Kicker>() != null) return 'K';
            if (e.GetComponent<Turret>() != null) return 'T';
            if (e.GetComponent<Zombie>() != null) return 'Z';
            return 'E';
        }
        if (t.GetBomb() != null)
            return 'b';
        GameObject item = t.GetItem();
        if (item != null)
        {
            if (item.GetComponent<Coin>() != null) return 'c';
            if (item.GetComponent<ShieldPowerUp>() != null) return 's';
            if (item.GetComponent<SpeedPowerUp>() != null) return 'v';
            if (item.GetComponent<SuperSizePowerUp>() != null) return 'x';
            return 'i';
        }
        switch (t.type)
        {
            case TileType.PERMANENT_WALL:
            case TileType.PERMANENT_WALL_LIGHT: return '#';
            case TileType.DESTRUCTABLE_WALL: return '+';
            case TileType.COIN_WALL: return '$';
            default: return '.';
        }
    }
}
