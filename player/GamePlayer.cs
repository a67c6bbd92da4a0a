// The host: starts a run of the game on the engine stand-in and carries out the typed commands (also used in-process
// by the tests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives a run of the game from text commands. Start resets the engine and the game's statics,
/// sets paths and language, and loads the first scene. Each line given to Execute is split into
/// words, with comments stripped, and Run dispatches it to a handler. Handlers find objects by
/// instance id among active objects, then deliver touches, pointer events, toggle or text values,
/// or reflective method calls, and most step the engine once after acting. Frame steps only while
/// not paused. Execute ignores lines once Ended is set, and Guard logs and records exceptions
/// thrown by game code instead of letting them end the run.
/// </summary>
public static class GamePlayer
{
    /// <summary>
    /// The usage line printed by help and appended to each parse error and unknown-command message.
    /// </summary>
    public const string Help = "commands: wait SECONDS | tree [ID] | call TYPE[#N]|ID METHOD [ARG...] | down ID | up ID | set ID on|off|TEXT | key NAME | pause | resume | quit";

    /// <summary>
    /// Each game static field paired with the value it held right after its class constructor ran;
    /// filled on the first Start only and reused to restore those values on every later Start.
    /// </summary>
    static List<(FieldInfo field, object value)> statics;

    // True once quit has run (by the command or the game's Application.Quit).
    public static bool Ended { get; private set; }

    // Between pause and resume the app is in the background: no frames run.
    public static bool Paused { get; private set; }

    // A fresh run, as a new process: engine and game statics reset, the folders and language set, the first scene
    // (FirstLoad, or TestTool) built.
    public static void Start(string dataDir = null, string lang = null, string scene = null)
    {
        EngineHost.Reset();
        // Game statics go back to their post-class-constructor values, so a second Start in the
        // same process sees no state left by the previous run.
        ResetGameStatics();
        Ended = Paused = false;
        // dataPath becomes the executable's folder with any trailing separators removed.
        Application.dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        // Without a data folder, saves go to a fixed "game-persistent" folder under the temp path,
        // shared by every run that omits it.
        Application.persistentDataPath = dataDir ?? Path.Combine(Path.GetTempPath(), "game-persistent");
        // The language name is matched to SystemLanguage ignoring case; an unknown name makes
        // Enum.Parse throw here, which Program avoids by checking it with TryParse first.
        Application.systemLanguage = lang == null ? SystemLanguage.English : (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang, true);
        // Scene builders must be registered before the first scene is loaded by name.
        Scenes.Register();
        EngineHost.LoadFirstScene(scene ?? "FirstLoad");
    }

    // Runs one command line; its own output goes to output, the game's log to Console.Out.
    public static void Execute(string line, TextWriter output)
    {
        string[] words = Words(line);
        // Blank and comment-only lines give no words and are skipped; after quit every line is
        // ignored.
        if (words.Length == 0 || Ended)
            return;
        // Only input mistakes are reported here: a missing word surfaces as
        // IndexOutOfRangeException from w[1] or w[2], a bad number as FormatException or
        // OverflowException, an unknown enum name as ArgumentException. Other exceptions reach the
        // caller.
        try
        {
            Run(words, output);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is IndexOutOfRangeException)
        {
            // For example, "wait" alone prints "error: missing argument (commands: ...)".
            output.WriteLine("error: " + (e is IndexOutOfRangeException ? "missing argument" : e.Message) + " (" + Help + ")");
        }
        // Game code may have called Application.Quit during the command; quitting here sets Ended
        // before the next line is read.
        if (Application.QuitRequested && !Ended)
            Quit();
    }

    // One frame, as the terminal's real-time loop runs them.
    public static void Frame()
    {
        // While paused no frame advances, but a pending quit is still carried out.
        if (!Paused)
            EngineHost.Step();
        if (Application.QuitRequested && !Ended)
            Quit();
    }

    /// <summary>
    /// Everything from a '#' at the line start or after whitespace is dropped, and the rest is
    /// split on any whitespace with empty entries removed: "call Foo#2 Bar  # note" gives call,
    /// Foo#2, Bar.
    /// </summary>
    static string[] Words(string line)
    {
        // '#' starts a comment at the start of the line or after a space (TYPE#N keeps its '#').
        for (int i = 0; i < line.Length; i++)
            if (line[i] == '#' && (i == 0 || char.IsWhiteSpace(line[i - 1])))
            {
                line = line.Substring(0, i);
                break;
            }
        return line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
    }

    static void Run(string[] w, TextWriter output)
    {
        // Dispatches on the first word, case-sensitively; w is never empty here because Execute
        // returns on an empty line.
        switch (w[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same under any locale; the number is
                // parsed even while paused, so a malformed one still reports an error.
                float seconds = float.Parse(w[1], CultureInfo.InvariantCulture);
                if (Paused)
                    output.WriteLine("paused: no frames run until resume");
                else
                    EngineHost.Run(seconds);
                break;
            case "tree":
                // With an id, the subtree of that active object is printed; without one, every
                // shown root is printed.
                if (w.Length > 1)
                {
                    GameObject go = Find(w[1], output);
                    if (go)
                        Tree(go, 0, output);
                }
                else
                    foreach (GameObject root in EngineHost.RootObjects)
                        if (Shown(root))
                            Tree(root, 0, output);
                break;
            case "call":
                // A refusal returns before any touch is recorded or frame is stepped.
                if (Refused(output))
                    return;
                // A began-phase touch is handed to Input before the call, so game code reading
                // touches during it sees one; a frame steps only when Call actually invoked a
                // method.
                Touch(TouchPhase.Began);
                if (Call(w[1], w[2], w.Skip(3).ToArray(), output))
                    EngineHost.Step();
                break;
            case "down":
            case "up":
                Pointer(w[0] == "down", w[1], output);
                break;
            case "set":
                // The words after the id are rejoined with single spaces, so runs of spaces
                // collapse: "set 12 hello   world" sets "hello world".
                Set(w[1], string.Join(" ", w.Skip(2)), output);
                break;
            case "key":
                // The key name is parsed to KeyCode ignoring case and delivered as a key-up (for
                // example "key escape"), then one frame steps.
                Input.HostKeyUp((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                EngineHost.Step();
                break;
            case "pause":
            case "resume":
                // pause sends OnApplicationPause(true) and OnApplicationFocus(false); resume sends
                // the opposite. A repeated pause broadcasts again.
                Paused = w[0] == "pause";
                EngineHost.SendMessageToAll("OnApplicationPause", Paused);
                EngineHost.SendMessageToAll("OnApplicationFocus", !Paused);
                break;
            case "quit":
                Quit();
                break;
            case "help":
                output.WriteLine(Help);
                break;
            default:
                output.WriteLine("unknown command: " + w[0] + " (" + Help + ")");
                break;
        }
    }

    /// <summary>
    /// Broadcasts OnApplicationQuit, saves PlayerPrefs, then sets Ended; since Run executes only
    /// before Ended and the automatic quits check it, this runs at most once per Start.
    /// </summary>
    static void Quit()
    {
        EngineHost.SendMessageToAll("OnApplicationQuit", null);
        PlayerPrefs.Save();
        Ended = true;
    }

    // ---- tree ----

    static bool Shown(GameObject go)
    {
        // An active object counts as shown unless every bit of DontSave is set on its hideFlags.
        return go.activeSelf && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave;
    }

    /// <summary>
    /// Prints one line per object: two spaces of indent per depth, name#instanceId, the world
    /// position rounded with Math.Round (banker's rounding, so 0.5 gives 0), then a summary of each
    /// Text, Image, RawImage, Toggle and InputField. It recurses only into active children.
    /// Example: "Button#42 (360,640) Image[btn_play FFFFFFFF]".
    /// </summary>
    static void Tree(GameObject go, int depth, TextWriter output)
    {
        var sb = new StringBuilder();
        Vector3 p = go.transform.position;
        sb.Append(' ', depth * 2).Append(go.name).Append('#').Append(go.GetInstanceID())
            .Append(" (").Append(Math.Round(p.x)).Append(',').Append(Math.Round(p.y)).Append(')');
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text t)
                sb.Append(" Text \"").Append(t.text.Replace("\n", "\\n")).Append('"').Append(t.enabled ? "" : " off");
            else if (c is Image i)
                sb.Append(" Image[").Append(i.sprite ? i.sprite.name : "none").Append(' ').Append(Hex(i.color)).Append(i.fillAmount < 1 ? " fill=" + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "").Append(i.enabled ? "" : " off").Append(']');
            else if (c is RawImage r)
                sb.Append(" RawImage[").Append(!r.texture ? "none" : string.IsNullOrEmpty(r.texture.name) ? r.texture.width + "x" + r.texture.height : r.texture.name).Append(']');
            else if (c is Toggle g)
                sb.Append(" Toggle[").Append(g.isOn ? "on" : "off").Append(']');
            else if (c is InputField f)
                sb.Append(" InputField \"").Append(f.text).Append('"');
        }
        output.WriteLine(sb);
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf)
                Tree(child.gameObject, depth + 1, output);
    }

    static string Hex(Color c)
    {
        // Gives RGBA as two hex digits per channel, each clamped to 0..1 and scaled by 255: (1, 0,
        // 0, 0.2) gives FF000033.
        return string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => Mathf.RoundToInt(Mathf.Clamp01(v) * 255).ToString("X2")));
    }

    // ---- input ----

    static bool Refused(TextWriter output)
    {
        // Touch, call and set need EventSystem.current; when it is null the refusal is printed and
        // true returned.
        if (EventSystem.current != null)
            return false;
        output.WriteLine("input refused: the event system is disabled");
        return true;
    }

    // The object a touch lands on, unless input is refused.
    static GameObject Touched(string id, TextWriter output)
    {
        return Refused(output) ? null : Find(id, output);
    }

    static void Touch(TouchPhase phase)
    {
        // Only the phase is set; the touch's other fields keep their defaults.
        Input.HostTouch(new Touch { phase = phase });
    }

    /// <summary>
    /// Yields the object, then its active descendants depth-first; an inactive object hides its
    /// whole subtree.
    /// </summary>
    static IEnumerable<GameObject> Active(GameObject go)
    {
        if (!go.activeSelf)
            yield break;
        yield return go;
        foreach (Transform child in go.transform)
            foreach (GameObject o in Active(child.gameObject))
                yield return o;
    }

    static IEnumerable<GameObject> ActiveObjects()
    {
        return EngineHost.RootObjects.SelectMany(Active);
    }

    static GameObject Find(string id, TextWriter output)
    {
        // The id may carry a leading '#', so "#42" and "42" find the same object; text that is not
        // an integer throws FormatException, which Execute reports.
        int n = int.Parse(id.TrimStart('#'), CultureInfo.InvariantCulture);
        GameObject go = ActiveObjects().FirstOrDefault(o => o.GetInstanceID() == n);
        if (!go)
            output.WriteLine("no active object #" + n);
        return go;
    }

    // A press or release on the object: its handlers, or the nearest parent's, get the pointer event (as Unity bubbles).
    static void Pointer(bool down, string id, TextWriter output)
    {
        GameObject go = Touched(id, output);
        // Touched has already printed why nothing was found or why input was refused.
        if (!go)
            return;
        // The touch phase is recorded even when no handler is found on the way up.
        Touch(down ? TouchPhase.Began : TouchPhase.Ended);
        // Walks from the object up to the root; only the first transform that has any matching
        // handler receives the event, and its ancestors are not called.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<MonoBehaviour>().Where(c => down ? c is IPointerDownHandler : c is IPointerUpHandler).ToArray();
            if (handlers.Length == 0)
                continue;
            // One PointerEventData is shared by all handlers on that transform.
            var data = new PointerEventData(EventSystem.current);
            foreach (MonoBehaviour h in handlers)
                Guard(() =>
                {
                    if (down)
                        ((IPointerDownHandler)h).OnPointerDown(data);
                    else
                        ((IPointerUpHandler)h).OnPointerUp(data);
                });
            // One frame steps after delivery; nothing steps when no handler exists.
            EngineHost.Step();
            return;
        }
        output.WriteLine("no " + (down ? "IPointerDownHandler" : "IPointerUpHandler") + " on #" + id + " or above");
    }

    static void Set(string id, string value, TextWriter output)
    {
        GameObject go = Touched(id, output);
        if (!go)
            return;
        // A Toggle takes "on" and "off" first; any other value goes to an InputField if one is
        // present, so "set 7 on" on an object with both sets the toggle.
        var toggle = go.GetComponent<Toggle>();
        var input = go.GetComponent<InputField>();
        if (toggle != null && (value == "on" || value == "off"))
            Guard(() => toggle.isOn = value == "on");
        else if (input != null)
            Guard(() => input.text = value);
        else
        {
            // For a Toggle given "maybe" with no InputField, prints "#7 has no such state: maybe".
            output.WriteLine("#" + id + " has no " + (toggle != null ? "such state: " + value : "Toggle or InputField"));
            return;
        }
        EngineHost.Step();
    }

    // ---- call ----

    static bool Call(string target, string method, string[] args, TextWriter output)
    {
        // Resolves the target in one of two ways: a leading digit (after an optional '#') means an
        // object id, anything else a type name with an optional #N. It then picks a public method
        // of that name whose parameters fit the number of words, converts the words and invokes it
        // under Guard. Returns true only when the method was invoked.
        object obj = null;
        Type type;
        if (char.IsDigit(target.TrimStart('#')[0]))
        {
            // By object id: the first component on it, or above it, that has the method (as a button's target).
            GameObject go = Find(target, output);
            if (!go)
                return false;
            // The search stops at the first transform with a component having any public method of
            // that name, whatever its parameters; the count check comes later, so a match here can
            // still fail it.
            for (Transform t = go.transform; t != null && obj == null; t = t.parent)
                obj = t.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethods().Any(m => m.Name == method));
            if (obj == null)
            {
                output.WriteLine("no " + method + " on #" + go.GetInstanceID() + " or above");
                return false;
            }
            type = obj.GetType();
        }
        else
        {
            string[] parts = target.Split('#');
            type = FindType(parts[0]);
            if (type == null)
            {
                output.WriteLine("no type " + parts[0]);
                return false;
            }
            // N counts from 1: "UIPopupJewelShop#2" skips the first matching component; without #N
            // the first is taken.
            int n = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
            if (typeof(Component).IsAssignableFrom(type))
                obj = ActiveObjects().Where(o => Shown(o.transform.root.gameObject)).SelectMany(o => o.GetComponents<Component>().Where(type.IsInstanceOfType)).Skip(n - 1).FirstOrDefault();
            // The singleton fallback applies only without #N, so "Type#2" with fewer than two
            // components finds no instance.
            if (obj == null && parts.Length == 1)
                obj = Singleton(type);
        }
        // Overloads are filtered by Fits, and the one with the fewest parameters wins: with Foo()
        // and Foo(int x = 0), a call with no words picks Foo().
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(x => x.Name == method && Fits(x, args.Length)).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
        if (m == null)
        {
            output.WriteLine("no public " + type.Name + "." + method + " taking " + args.Length + " argument(s)");
            return false;
        }
        // A static method needs no instance, so static members of a type with no live object can
        // still be called.
        if (obj == null && !m.IsStatic)
        {
            output.WriteLine("no active " + target);
            return false;
        }
        ParameterInfo[] ps = m.GetParameters();
        // Several words given to a one-parameter method are joined into one, which Fits allows
        // only for a string parameter: "call Chat Say hello there" passes "hello there".
        if (ps.Length == 1 && args.Length > 1)
            args = new[] { string.Join(" ", args) };
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        object result = null;
        // If the method throws, Guard logs it and result stays null.
        Guard(() => result = m.Invoke(m.IsStatic ? null : obj, values));
        if (m.ReturnType != typeof(void))
            output.WriteLine("= " + (result is UnityEngine.Object u && !u ? "null" : result ?? "null"));
        return true;
    }

    /// <summary>
    /// Accepts when count is at most the parameter count and every unfilled parameter is optional,
    /// or when the method takes one string and more than one word was given: M(int a, int b = 2)
    /// fits one or two words, not zero or three.
    /// </summary>
    static bool Fits(MethodInfo m, int count)
    {
        ParameterInfo[] ps = m.GetParameters();
        return count <= ps.Length && ps.Skip(count).All(p => p.IsOptional) || ps.Length == 1 && count > 1 && ps[0].ParameterType == typeof(string);
    }

    // The game's singletons: MonoSingleton's Inst, the plug-ins' Instance, SROptions.Current.
    static object Singleton(Type type)
    {
        // The first property present wins even if its value is null, in which case Call reports
        // "no active" for an instance method; indexers are skipped, and FlattenHierarchy finds
        // properties declared on a base class.
        foreach (string name in new[] { "Inst", "Instance", "Current" })
        {
            PropertyInfo p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (p != null && p.GetIndexParameters().Length == 0)
                return p.GetValue(null);
        }
        return null;
    }

    /// <summary>
    /// Searches the game's assembly, then the engine's, then this host's. Within each, an exact
    /// full name beats a top-level simple name, which beats a nested type's simple name, and the
    /// first assembly with any match wins.
    /// </summary>
    static Type FindType(string name)
    {
        foreach (Assembly a in new[] { typeof(SceneClass).Assembly, typeof(GameObject).Assembly, typeof(GamePlayer).Assembly })
        {
            Type t = a.GetTypes().FirstOrDefault(x => x.FullName == name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name && !x.IsNested) ?? a.GetTypes().FirstOrDefault(x => x.Name == name);
            if (t != null)
                return t;
        }
        return null;
    }

    /// <summary>
    /// bool accepts on/off and 1/0 besides true/false. Enums parse by name ignoring case, or by
    /// number through Enum.Parse, and anything else goes through ChangeType with the invariant
    /// culture.
    /// </summary>
    static object Convert(string s, Type t)
    {
        if (t == typeof(string))
            return s;
        if (t == typeof(bool))
            return s == "on" || s == "1" || bool.Parse(s == "off" || s == "0" ? "false" : s);
        if (t.IsEnum)
            return Enum.Parse(t, s, true);
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    // Like the engine: an exception in game code is logged and the run goes on.
    internal static void Guard(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            // Reflection wraps a game exception in TargetInvocationException, so one layer is
            // unwrapped to record the game's own exception.
            Exception inner = e is TargetInvocationException ? e.InnerException : e;
            EngineHost.Errors.Add(inner);
            Debug.LogError(inner.ToString());
        }
    }

    // ---- a fresh process ----

    // The game's own static fields get the values they had before any game code ran (mutable objects anew).
    static void ResetGameStatics()
    {
        // On the first call, the snapshot is built: each type in the game's assembly has its
        // static constructor run, and its own assignable static fields are recorded. Open generic
        // types are skipped, since their statics exist only per type argument.
        if (statics == null)
        {
            statics = new List<(FieldInfo, object)>();
            foreach (Type t in typeof(SceneClass).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters)
                    continue;
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        statics.Add((f, f.GetValue(null)));
            }
        }
        foreach ((FieldInfo f, object v) in statics)
        {
            object value = v;
            // On every call each field is restored. A reference value that is not a string,
            // collection or delegate and has a public parameterless constructor is replaced by a
            // new instance of its type; all others get the recorded value.
            if (v != null && !(v is string) && !v.GetType().IsValueType && !(v is System.Collections.IEnumerable) && !(v is Delegate)
                && v.GetType().GetConstructor(Type.EmptyTypes) != null)
                value = Activator.CreateInstance(v.GetType());
            f.SetValue(null, value);
        }
    }
}
