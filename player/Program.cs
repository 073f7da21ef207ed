// The console player: registers the scenes and prefabs, loads FirstScene, runs the frame loop and
// takes typed commands (wait, screen, press, click, type, toggle, key, quit).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The first argument, when given, becomes the PlayerPrefs file path.
        PlayerPrefs.FilePath = args.Length > 0 ? args[0] : null;
        // Registration must come first, since loading FirstScene looks its builder up by name.
        GameScenes.Register();
        Engine.LoadSceneNow("FirstScene");
        // One frame runs before the first command is read.
        Engine.Frame();
        string line;
        // Reading stops on end of input or when a command has asked the engine to quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // An exception in one command is printed and the loop goes on to the next line.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        // If input ended first, Application.Quit is still called, once.
        if (!Engine.QuitRequested) Application.Quit();
        return 0;
    }

    public static void Run(string line)
    {
        // The line is split only at the first space. For example, "type LoginUsername BOB SMITH"
        // gives the verb "type" and the rest "LoginUsername BOB SMITH".
        var parts = line.Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        // StartPending runs before every command.
        Engine.StartPending();
        switch (parts[0])
        {
            // Seconds are parsed with the invariant culture, so "wait 1.5" works whatever the
            // locale.
            case "wait": Engine.Run(double.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "screen": Console.Write(Screen()); break;
            // Each input command is followed by one Frame so that its effects are processed.
            case "press": Press(rest); Engine.Frame(); break;
            case "click": Click(rest); Engine.Frame(); break;
            case "type": Type(rest); Engine.Frame(); break;
            case "toggle": ToggleCmd(rest); Engine.Frame(); break;
            case "key":
                {
                    // "key Space 0.5": the key name is parsed ignoring case, held for 0.5 s, and
                    // the engine runs the same 0.5 s. A missing second word throws, and Main
                    // prints the error.
                    var k = rest.Split(' ');
                    double s = double.Parse(k[1], CultureInfo.InvariantCulture);
                    Input.Hold((KeyCode)Enum.Parse(typeof(KeyCode), k[0], true), s);
                    Engine.Run(s);
                    break;
                }
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("unknown command: " + parts[0]); break;
        }
    }

    /// <summary>
    /// Builds the path from the root down, for example "Canvas/TopBar/Coins". Names need not be
    /// unique, so different objects can share a path.
    /// </summary>
    static string PathOf(Transform t) { return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name; }

    /// <summary>The active objects' texts and controls, one line each: path, type, text.</summary>
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("[" + Engine.ActiveScene + "]");
        // Only active objects and enabled Behaviours count. The first matching type in the chain
        // decides the text, and an Image is listed only when its fillAmount is below 1.
        foreach (var go in Engine.LiveObjects().Where(g => g.activeInHierarchy))
        {
            foreach (var c in go.GetComponents<Behaviour>())
            {
                if (!c.enabled) continue;
                string text = null;
                if (c is Text t) text = t.text;
                else if (c is InputField f) text = f.text;
                else if (c is Toggle tg) text = tg.isOn ? "on" : "off";
                else if (c is Slider sl) text = sl.value.ToString("0.##", CultureInfo.InvariantCulture);
                else if (c is Image img && img.fillAmount < 1) text = img.fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
                else if (c is Button b)
                {
                    // A button's label is the Text on its first child, shown only if active. "
                    // (disabled)" is added when the button is not interactable.
                    var label = go.transform.childCount > 0 ? go.transform.GetChild(0).GetComponent<Text>() : null;
                    text = (label != null && label.gameObject.activeInHierarchy ? label.text : "") + (b.interactable ? "" : " (disabled)");
                }
                if (text == null) continue;
                var parent = go.transform.parent;
                // A Text is skipped when its parent is an InputField or it is a Button's first
                // child, because the parent's line already carries it.
                if (c is Text && parent != null && (parent.GetComponent<InputField>() != null || (parent.GetComponent<Button>() != null && parent.GetChild(0) == go.transform))) continue;
                // Newlines are escaped so that each entry stays on one line.
                sb.AppendLine(PathOf(go.transform) + " | " + c.GetType().Name + " | " + text.Replace("\n", "\\n"));
            }
        }
        // Tagged sprites (tanks, walls, crates, shots) with their place in the world.
        foreach (var go in Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag != "Untagged" && g.tag != "MainCamera" && g.GetComponent<SpriteRenderer>() != null))
        {
            var p = go.transform.position;
            // Prints position and rotation, for example "1.0,-2.5 90°".
            sb.AppendLine(PathOf(go.transform) + " | " + go.tag + " | " + string.Format(CultureInfo.InvariantCulture, "{0:0.0},{1:0.0} {2:0}°", p.x, p.y, go.transform.eulerAngles.z));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Matches by the short type name across all live objects. A component on an active object
    /// wins, otherwise the first inactive one is used; the result is null when there is none.
    /// </summary>
    static Component FindComponent(string typeName)
    {
        var all = Engine.LiveObjects().SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == typeName).ToList();
        return all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault();
    }

    /// <summary>
    /// spec is "TypeName.Method [argument]", for example "InitializationMenuScript.ButtonPressed
    /// store".
    /// </summary>
    public static void Press(string spec)
    {
        var parts = spec.Split(new[] { ' ' }, 2);
        var name = parts[0].Split('.');
        var target = FindComponent(name[0]) ?? throw new ArgumentException("no live " + name[0]);
        var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(x => x.Name == name[1]).OrderBy(x => x.GetParameters().Length == (parts.Length > 1 ? 1 : 0) ? 0 : 1).First();
        object[] args = new object[0];
        if (m.GetParameters().Length == 1)
        {
            var pt = m.GetParameters()[0].ParameterType;
            string a = parts.Length > 1 ? parts[1] : string.Empty;
            // A string parameter gets the text as typed; any other type is converted, for example
            // "1" to an int.
            args = new[] { pt == typeof(string) ? a : Convert.ChangeType(a, pt, CultureInfo.InvariantCulture) };
        }
        // Exceptions thrown inside the invoked method arrive wrapped and go to
        // Engine.LogException. Other invocation errors reach Main's "error:" line.
        try { m.Invoke(target, args); }
        catch (TargetInvocationException e) { Engine.LogException(e); }
    }

    static GameObject FindPath(string path)
    {
        // An exact full path is tried first, then any path ending in "/" plus the text. "Close"
        // therefore matches the first active object named Close in live-object order.
        var go = Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && PathOf(g.transform) == path)
            ?? Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && PathOf(g.transform).EndsWith("/" + path));
        return go ?? throw new ArgumentException("no active object at " + path);
    }

    /// <summary>
    /// Calls the pointer handlers in a click's order: enter, down, up, then exit. onClick fires in
    /// between, only on an enabled, interactable Button.
    /// </summary>
    public static void Click(string path)
    {
        var go = FindPath(path);
        var data = new PointerEventData();
        foreach (var h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        var b = go.GetComponent<Button>();
        if (b != null && b.enabled && b.interactable) b.onClick.Invoke();
        foreach (var h in go.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
    }

    public static void Type(string spec)
    {
        var parts = spec.Split(new[] { ' ' }, 2);
        string text = parts.Length > 1 ? parts[1] : string.Empty;
        InputField field = null;
        var dot = parts[0].Split('.');
        // "Type.field text" reads an InputField from a component's field by name. When that fails,
        // the first word is used as an object path instead.
        if (dot.Length == 2 && FindComponent(dot[0]) is Component c)
            field = c.GetType().GetField(dot[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c) as InputField;
        if (field == null) field = FindPath(parts[0]).GetComponent<InputField>();
        // If neither lookup finds a field, this throws, and Main prints the error.
        field.text = text;
    }

    public static void ToggleCmd(string spec)
    {
        var parts = spec.Split(' ');
        // "toggle path on" sets the toggle on; any other second word sets it off, and a missing
        // one throws.
        FindPath(parts[0]).GetComponent<Toggle>().isOn = parts[1] == "on";
    }
}
