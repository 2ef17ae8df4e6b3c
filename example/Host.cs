// The host example: the part of the Unity host that the scripts need and no more. It builds the
// three scenes' objects with their Inspector values, runs frame steps on the Unity stand-in, and turns
// lines of standard input into the calls a Button, InputField, Dropdown or Toggle would make.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static string sheetsUrl = Environment.GetEnvironmentVariable("SHEETS_URL") ?? "http://127.0.0.1:5055/v4/spreadsheets/YOUR_SPREADSHEET_ID/values/";
    /// <summary>
    /// Text that each visible Text, InputField or Dropdown showed after the last frame; Frame
    /// replaces it whole, so a component that was hidden is printed again when it comes back.
    /// </summary>
    static Dictionary<Component, string> shown = new Dictionary<Component, string>();
    static string clipboard;
    /// <summary>
    /// Row order inside every side's group on each phase page, so it fixes which Attack or Defense
    /// index an event must use.
    /// </summary>
    static readonly string[] classes = { "Spearmen", "AssaultTroops", "LightInfantry", "Bowmen", "Cavalry" };

    /// <summary>
    /// The flag is read before each line, so a Quit raised by one event stops the loop before the
    /// next line is read; the end of input stops it too.
    /// </summary>
    public static void Main()
    {
        Begin();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Send(line);
        }
    }

    /// <summary>Registers the build indexes and loads the menu.</summary>
    public static void Begin()
    {
        // The flag is static, so it is cleared here; otherwise a Quit from an earlier run in the
        // same process would end the new loop at once.
        Application.quitRequested = false;
        clipboard = GUIUtility.systemCopyBuffer;
        // Each index maps to a builder that LoadRequested runs after destroying the old scene;
        // scene 0 is only a Menu object holding StartScript.
        SceneManager.buildIndexes[0] = () => Make("Menu").AddComponent<StartScript>();
        SceneManager.buildIndexes[1] = BuildLand;
        SceneManager.buildIndexes[2] = BuildSea;
        SceneManager.LoadScene(0);
        // LoadScene only records the request; this Frame builds the menu and steps again, so the
        // menu's Start runs before any line is read.
        Frame();
    }

    /// <summary>One line of input: `object[#k] method [argument]`, or `press key`.</summary>
    public static void Send(string line)
    {
        // At most three words, so the argument keeps its spaces: in RedRow#9 SetQuantity 75 the
        // words are RedRow#9, SetQuantity and 75.
        string[] words = line.Trim().Split(' ', 3);
        // A blank line runs no event and no frame step.
        if (words[0].Length == 0) return;
        if (words[0] == "press" && words.Length > 1)
        {
            // The key counts only during the first Step of this one frame, because Frame clears
            // held right after it.
            Input.held.Add(words[1]);
        }
        else
        {
            Event(words);
        }
        Frame();
    }

    static void Event(string[] words)
    {
        // An optional #k picks the k-th match, counting only active objects in creation order and
        // treating clones under their original name: RedRow#9 is the tenth active object called
        // RedRow or RedRow(Clone).
        string[] target = words[0].Split('#');
        int k = 0;
        List<GameObject> found = GameObject.all.FindAll(g => g.activeInHierarchy && g.name.Replace("(Clone)", "") == target[0]);
        // && binds tighter than ||, so the event is refused when a given index is not a number,
        // when k falls outside the matches (which covers a name with no active match), or when no
        // method word follows.
        if (target.Length > 1 && !int.TryParse(target[1], out k) || k < 0 || k >= found.Count || words.Length < 2)
        {
            Console.WriteLine("Not on screen: " + words[0]);
            return;
        }
        // Components are tried in the order they were added, and only the first one with a
        // matching method is called, even when more have one.
        foreach (MonoBehaviour c in found[k].GetComponents<MonoBehaviour>())
        {
            // GetMethods lists public methods only, inherited ones included; names must match
            // exactly, and methods with two or more parameters or with type parameters are passed
            // over.
            MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == words[1] && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            if (m == null) continue;
            try
            {
                ParameterInfo[] p = m.GetParameters();
                string argument = words.Length > 2 ? words[2] : "";
                // A missing argument becomes the empty string; other parameter types go through
                // Convert.ChangeType with the invariant culture, so 1.5 reads the same under any
                // locale, while abc for a number throws FormatException before the call.
                m.Invoke(c, p.Length == 0 ? null : new[] { p[0].ParameterType == typeof(string) ? argument : Convert.ChangeType(argument, p[0].ParameterType, CultureInfo.InvariantCulture) });
            }
            catch (Exception e)
            {
                // Reflection wraps the handler's own exception, so it is unwrapped to log its real
                // type; either way Send still runs the frame step.
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
            return;
        }
        Console.WriteLine("No method " + words[1] + " on " + words[0]);
    }

    /// <summary>A frame step, a scene load that was asked for, then what changed on screen.</summary>
    static void Frame()
    {
        GameObject.Step();
        Input.held.Clear();
        // A load asked for by the event or during Step is built now; the second Step starts the
        // new scene's behaviours and runs their Update before the screen is printed.
        if (SceneManager.LoadRequested())
        {
            GameObject.Step();
        }
        Dictionary<Component, string> now = new Dictionary<Component, string>();
        foreach (GameObject g in GameObject.all)
        {
            if (!g.activeInHierarchy) continue;
            Text t = g.GetComponent<Text>();
            InputField f = g.GetComponent<InputField>();
            Dropdown d = g.GetComponent<Dropdown>();
            if (t != null) now[t] = t.text;
            if (f != null) now[f] = f.text;
            if (d != null) now[d] = string.Join(" | ", d.options.Select(o => o.text));
        }
        foreach (KeyValuePair<Component, string> c in now)
        {
            // Only values that are new or changed since the last frame are printed, each tagged
            // with its object's name.
            if (!shown.TryGetValue(c.Key, out string old) || old != c.Value)
            {
                Console.WriteLine("[" + c.Key.gameObject.name + "] " + c.Value);
            }
        }
        shown = now;
        if (GUIUtility.systemCopyBuffer != clipboard)
        {
            clipboard = GUIUtility.systemCopyBuffer;
            Console.WriteLine("[clipboard] " + clipboard);
        }
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        // A child of an inactive parent stays hidden through activeInHierarchy even when its own
        // flag is set.
        g.transform.parent = parent?.transform;
        g.SetActive(active);
        return g;
    }

    static Image[] Buttons(GameObject parent, string name)
    {
        return Enumerable.Range(0, 3).Select(i => Make(name + i, parent).AddComponent<Image>()).ToArray();
    }

    static DownloadScript Sheets(Dropdown dd)
    {
        DownloadScript ds = Make("Sheets").AddComponent<DownloadScript>();
        ds.sheetsUrl = sheetsUrl;
        ds.dd = dd;
        return ds;
    }

    static GameObject UnitRow(GameObject parent, string name, bool two)
    {
        GameObject row = Make(name, parent);
        row.AddComponent<InputManager>().two = two;
        return row;
    }

    /// <summary>AddUnitN, RemoveUnitN (acting on AddUnitN's lists) and the first row.</summary>
    static AddUnitInput Side(GameObject panel, string n, GameObject prefab, int limit)
    {
        AddUnitInput add = Make("AddUnit" + n, panel).AddComponent<AddUnitInput>();
        Make("RemoveUnit" + n, panel).AddComponent<AddUnitInput>().a = add;
        add.prefab = prefab;
        // The first row is named after the prefab, so an event sent to RedRow or BlueRow reaches
        // it as index 0, ahead of any clone; n of 2 marks the blue side.
        add.first = UnitRow(panel, prefab.name, n == "2");
        add.limit = limit;
        return add;
    }

    static TTStatManager Stats(GameObject panel)
    {
        TTStatManager ttsm = Make("Stats", panel).AddComponent<TTStatManager>();
        GameObject g = ttsm.gameObject;
        ttsm.terrain = "Swamps";
        ttsm.image1 = new Sprite();
        ttsm.image2 = new Sprite();
        ttsm.buttons = Buttons(g, "PageButton");
        ttsm.stats = new GameObject[3];
        ttsm.redInputs = new GameObject[3];
        ttsm.blueInputs = new GameObject[3];
        for (int p = 0; p < 3; p++)
        {
            // Only Page0 starts visible; on each page red's inputs are shown and blue's are
            // hidden, and RedMirror starts visible while BlueMirror is hidden.
            ttsm.stats[p] = Make("Page" + p, g, p == 0);
            ttsm.redInputs[p] = Group(ttsm.stats[p], "Red", true);
            ttsm.blueInputs[p] = Group(ttsm.stats[p], "Blue", false);
        }
        ttsm.redMirror = Make("RedMirror", g);
        ttsm.blueMirror = Make("BlueMirror", g, false);
        return ttsm;
    }

    /// <summary>One side's five rows of a phase page; children 1 and 2 are attack and defence.</summary>
    static GameObject Group(GameObject page, string side, bool active)
    {
        GameObject group = Make(side + "Inputs", page, active);
        // Attack and Defense fields are counted across pages in creation order, the red group and
        // then the blue one on each page, so Attack#20 is the first red row of page 2.
        foreach (string c in classes)
        {
            GameObject row = Make(side + c, group);
            Make("Label", row);
            Make("Attack", row).AddComponent<InputField>();
            Make("Defense", row).AddComponent<InputField>();
        }
        return group;
    }

    static GameObject DamageRow(GameObject prefabs, string name, bool red)
    {
        GameObject row = Make(name, prefabs);
        row.AddComponent<DamageInputManager>().Red = red;
        Make("Label", row).AddComponent<Text>();
        return row;
    }

    static void Swapper(GameObject panel, params GameObject[] targets)
    {
        // The number in a swap event indexes this array: in the tests, ArmyPanel swap 0 shows
        // StatsPanel and StatsPanel swap 1 shows DamagePanel.
        panel.AddComponent<UiSwapper>().swapTargets = targets;
    }

    /// <summary>Prefabs sit under an inactive holder, so they never start and are never found.</summary>
    static void BuildLand()
    {
        GameObject prefabs = Make("Prefabs", null, false);
        // Made without a parent so that Sheets can hold it, then moved under StatsPanel below,
        // which hides it until that panel is shown.
        Dropdown terrain = new GameObject("Terrain").AddComponent<Dropdown>();
        DownloadScript ds = Sheets(terrain);
        DamageCalculations dc = Make("Calculator").AddComponent<DamageCalculations>();
        dc.ds = ds;

        // Only ArmyPanel starts active; the other panels' behaviours get their Start only when a
        // swap first shows them.
        GameObject army = Make("ArmyPanel");
        dc.auiRed = Side(army, "1", UnitRow(prefabs, "RedRow", false), 10);
        dc.auiBlue = Side(army, "2", UnitRow(prefabs, "BlueRow", true), 10);

        GameObject stats = Make("StatsPanel", null, false);
        dc.ttsm = Stats(stats);
        terrain.transform.parent = stats.transform;

        GameObject damage = Make("DamagePanel", null, false);
        DamageInput di = Make("Damage", damage).AddComponent<DamageInput>();
        GameObject d = di.gameObject;
        dc.di = di;
        di.redTeam = dc.auiRed;
        di.blueTeam = dc.auiBlue;
        di.red = Make("RedAnchor", d).transform;
        di.blue = Make("BlueAnchor", d).transform;
        di.rInput = DamageRow(prefabs, "RedDamage", true);
        di.bInput = DamageRow(prefabs, "BlueDamage", false);
        di.rCommanderInput = DamageRow(prefabs, "RedCommander", true);
        di.bCommanderInput = DamageRow(prefabs, "BlueCommander", false);
        di.skirmish = Make("Skirmish", d);
        di.melee = Make("Melee", d, false);
        di.retreat = Make("Retreat", d, false);
        di.image1 = new Sprite();
        di.image2 = new Sprite();
        di.buttons = Buttons(d, "PhaseButton");
        // The order matches the phase index: Damage Select 1 shows Melee.
        di.stats = new[] { di.skirmish, di.melee, di.retreat };

        GameObject output = Make("OutputPanel", null, false);
        OutputFormatter of = Make("Output", output).AddComponent<OutputFormatter>();
        dc.of = of;
        of.dc = dc;
        of.rTextTemplate = Make("RedReport", prefabs);
        of.rTextTemplate.AddComponent<Text>();
        of.bTextTemplate = Make("BlueReport", prefabs);
        of.bTextTemplate.AddComponent<Text>();
        of.redSpot = Make("RedSpot", of.gameObject).transform;
        of.blueSpot = Make("BlueSpot", of.gameObject).transform;
        of.inf = Make("Page", of.gameObject).AddComponent<InputField>();
        Make("Copy", output).AddComponent<CopyScript>().outf = of;

        // The panels form a chain: army to stats, stats back to army or on to damage, damage back
        // to stats or on to output, and output back to damage.
        Swapper(army, stats);
        Swapper(stats, army, damage);
        Swapper(damage, stats, output);
        Swapper(output, damage);
    }

    static void BuildSea()
    {
        GameObject prefabs = Make("Prefabs", null, false);
        GameObject redRow = UnitRow(prefabs, "RedRow", false);
        GameObject blueRow = UnitRow(prefabs, "BlueRow", true);
        DownloadScript ds = Sheets(null);
        CommandMultiplier cm = Make("Commanders").AddComponent<CommandMultiplier>();

        GameObject fleet = Make("FleetPanel");
        ButtonSwitcher boats = Make("Boats", fleet).AddComponent<ButtonSwitcher>();
        boats.image1 = new Sprite();
        boats.image2 = new Sprite();
        boats.buttons = Buttons(boats.gameObject, "BoatButton");
        boats.stats = new GameObject[3];
        GameObject battle = Make("SeaBattle", null, false);
        SeaDamageCalculations sdc = battle.AddComponent<SeaDamageCalculations>();
        // Each boat page gets its own AddUnit and RemoveUnit pair and its own first rows, with a
        // limit of 5; only Boat0 starts active, so AddUnit1 without an index reaches the visible
        // boat's side.
        for (int i = 0; i < 3; i++)
        {
            boats.stats[i] = Make("Boat" + i, fleet, i == 0);
            sdc.RedAUI.Add(Side(boats.stats[i], "1", redRow, 5));
            sdc.BlueAUI.Add(Side(boats.stats[i], "2", blueRow, 5));
        }

        GameObject stats = Make("StatsPanel", null, false);
        sdc.ds = ds;
        sdc.cm = cm;
        sdc.ttsm = Stats(stats);

        sdc.ou = Make("SeaOutput", null, false);
        SeaOutput so = sdc.ou.AddComponent<SeaOutput>();
        so.sdc = sdc;
        so.rt = Make("RedReport", sdc.ou).AddComponent<Text>();
        so.bt = Make("BlueReport", sdc.ou).AddComponent<Text>();
        so.inf = Make("Page", sdc.ou).AddComponent<InputField>();
        sdc.ou.AddComponent<UiSwapper>();

        // At sea the chain is shorter: fleet to stats, and stats back to fleet or on to the battle
        // object.
        Swapper(fleet, stats);
        Swapper(stats, fleet, battle);
    }
}
