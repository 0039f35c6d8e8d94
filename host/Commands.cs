// The user's input: one command a line, as DESIGN.md lists them; frames run after each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Run splits a line into words and dispatches on the first. Names are resolved through Target
    /// and Value, and each action then works on the object's UI component or on Player. Every
    /// command except wait, show, list, quit and an unknown word runs SettleSeconds of frames
    /// afterwards, including one that failed.
    /// </summary>
    public static class Commands
    {
        /// <summary>Simulated seconds of frames after each command.</summary>
        public static float SettleSeconds = 0.5f;

        /// <summary>
        /// This is used with DeclaredOnly while Member walks the base types itself, so private
        /// fields and properties declared on a base class are found too.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        /// <summary>
        /// Numbers are parsed and printed in the invariant culture, so "0.5" means one half
        /// whatever the machine's locale is.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Runs one command line, then frames; gives what it prints.</summary>
        public static string Run(string line)
        {
            // Surrounding spaces are dropped first, so an indented "# note" still counts as a
            // comment line.
            line = line.Trim();
            // Blank lines and comments return at once, without running any frames.
            if (line.Length == 0 || line.StartsWith("#")) return "";
            // A name with spaces is written in double quotes: click "City Mart".
            string[] w = System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            // Joins the words from index "from" on with single spaces. Unquoted "hello   world"
            // comes back as "hello world", while a quoted "a  b" keeps both spaces.
            string rest(int from) => string.Join(" ", w.Skip(from));
            // This stays empty when an action succeeds, so only errors are printed for action
            // commands.
            string output = "";
            try
            {
                // w[0] always exists here because the trimmed line is not empty. A missing later
                // argument such as w[2] throws an IndexOutOfRangeException, which the catch turns
                // into an error line.
                switch (w[0])
                {
                    case "type": Type(Target(w[1]), rest(2)); break;
                    case "click": Click(Target(w[1])); break;
                    // Any word other than "on" turns the toggle off. An object without a Toggle
                    // throws a NullReferenceException, which is reported as an error.
                    case "toggle": Select(Target(w[1])).GetComponent<Toggle>().isOn = w[2] == "on"; break;
                    case "choose": Choose(Target(w[1]), rest(2)); break;
                    case "slide": Select(Target(w[1])).GetComponent<Slider>().value = float.Parse(w[2], Inv); break;
                    case "key":
                        // key KEYCODE [down|up]: pressed and released, or a press or release alone (a held key)
                        var key = Enum.Parse<KeyCode>(w[1], true);
                        if (w.Length > 2 && w[2] == "down") { Player.KeyDown(key); break; }
                        if (w.Length > 2 && w[2] == "up") { Player.KeyUp(key); break; }
                        // A plain key press holds the key down across two frames before releasing
                        // it.
                        Player.KeyDown(key); Player.Frame(); Player.Frame(); Player.KeyUp(key);
                        break;
                    case "mouse":
                        // mouse BUTTON [COUNT|down|up]: COUNT clicks a frame apart (a double click), or a press or release alone
                        int button = int.Parse(w[1]);
                        if (w.Length > 2 && w[2] == "down") { Player.MouseDown(button); break; }
                        if (w.Length > 2 && w[2] == "up") { Player.MouseUp(button); break; }
                        // "mouse 0 2" runs down, frame, up, frame twice, which is four frames.
                        // With no count the loop runs once.
                        for (int n = w.Length > 2 ? int.Parse(w[2]) : 1; n > 0; n--) { Player.MouseDown(button); Player.Frame(); Player.MouseUp(button); Player.Frame(); }
                        break;
                    // "axis Mouse X 0.5" gives the name "Mouse X" and the value 0.5. Every word
                    // between the command and the last word belongs to the name.
                    case "axis": Player.SetAxis(string.Join(" ", w[1..^1]), float.Parse(w[^1], Inv)); break;   // the name may hold a space
                    case "touch":
                        // Each word is one "x,y" touch, so "touch 10,20 30,40" sets two touches
                        // and a bare "touch" sets an empty array.
                        Player.SetTouches(w.Skip(1).Select(p => p.Split(',')).Select(p => new Vector2(float.Parse(p[0], Inv), float.Parse(p[1], Inv))).ToArray());
                        break;
                    case "stick":
                        var stick = Target(w[1]).GetComponent<Joystick>();
                        stick.Horizontal = float.Parse(w[2], Inv); stick.Vertical = float.Parse(w[3], Inv);
                        break;
                    // "point" with no argument clears the pointed-at object.
                    case "point": Player.PointedAt = w.Length > 1 ? Target(w[1]) : null; break;
                    // Any fourth word other than "enter" sends the exit message.
                    case "trigger": Trigger(Target(w[1]), Target(w[2]), w[3] == "enter"); break;
                    case "drag": Drag(Target(w[1]), Target(w[2])); break;
                    case "pick":
                        if (w[1] == "cancel") FileBrowser.Cancel(); else FileBrowser.Pick(rest(1));
                        break;
                    case "attach": Attach(w[1], w.Skip(2)); break;
                    // wait runs its own seconds and then returns, so no extra settle time is
                    // added.
                    case "wait": Player.RunSeconds(float.Parse(w[1], Inv)); return "";
                    // Reading commands return their text directly and run no frames.
                    case "show": return Show(w[1]);
                    case "list": return List(w.Length > 1 ? w[1] : null);
                    case "quit": Application.Quit(); return "";
                    // Unknown commands also skip the settle step.
                    default: return "unknown command: " + w[0];
                }
            }
            catch (Exception e)
            {
                // A listener's exception reaches the caller, as in Unity; the player goes on.
                output = "error: " + (e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e).Message;
            }
            // Frames run after an error as well, so anything the failed command had already
            // started still advances.
            Player.RunSeconds(SettleSeconds);
            return output;
        }

        // ---------------------------------------------------------------- targets

        /// <summary>An object by name or path (active ones first), or Component.field[.field...].</summary>
        public static GameObject Target(string target)
        {
            // Target accepts anything Value finds as long as it is a GameObject or a Component. A
            // field that ends in a string or a number is rejected.
            object v = Value(target);
            if (v is GameObject go) return go;
            if (v is Component c) return c.gameObject;
            throw new ArgumentException("no object " + target);
        }

        /// <summary>
        /// A whole-name object match comes first. Only if none exists is the string read as
        /// Type.member.member. For example, "Login.Input_User" finds no object of that name, then
        /// takes the Login component and reads its Input_User field.
        /// </summary>
        static object Value(string target)
        {
            GameObject go = FindObject(target);
            if (go != null) return go;
            string[] parts = target.Split('.');
            object v = FindComponent(parts[0]);
            if (v == null) throw new ArgumentException("no object or component " + target);
            foreach (string name in parts.Skip(1))
            {
                // Stops with a clear message instead of a NullReferenceException when a path step
                // such as "A.b.c" finds b to be null.
                if (v == null) throw new ArgumentException(target + ": null before ." + name);
                v = Member(v, name);
            }
            return v;
        }

        /// <summary>
        /// A name matches an object's own name exactly. A string holding '/' also matches the end
        /// of the object's full path, so "Login_frame/Input_User" finds
        /// "Canvas/Login_Panel/Login_frame/Input_User".
        /// </summary>
        static GameObject FindObject(string nameOrPath)
        {
            var all = Player.AllObjects().ToList();
            bool matches(GameObject g) => g.name == nameOrPath || (nameOrPath.Contains('/') && Path(g).EndsWith(nameOrPath));
            // Active objects win over inactive ones, and among equals the last one in AllObjects
            // order is taken.
            return all.LastOrDefault(g => matches(g) && g.activeInHierarchy) ?? all.LastOrDefault(matches);
        }

        static Component FindComponent(string typeName)
        {
            // Matching uses the type's simple name without its namespace. Null entries are skipped
            // before the name is read.
            var comps = Player.AllObjects().SelectMany(g => g.GetComponents<Component>()).Where(c => c != null && c.GetType().Name == typeName).ToList();
            return comps.LastOrDefault(c => c.gameObject.activeInHierarchy) ?? comps.LastOrDefault();
        }

        static object Member(object o, string name)
        {
            // A numeric step indexes a list, as in "X.items.0". A non-numeric step on a list falls
            // through to member lookup, so ".Count" still works.
            if (o is IList list && int.TryParse(name, out int index)) return list[index];
            if (o is GameObject g)
            {
                // A child object is tried before fields, so a child whose name equals a member's
                // name hides that member.
                Transform child = g.transform.Find(name);
                if (child != null) return child.gameObject;
            }
            // At each level of the walk, a field is tried before a property. Indexed properties
            // are skipped because they cannot be read without arguments.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(f.IsStatic ? null : o);
                PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(o);
            }
            throw new ArgumentException(o.GetType().Name + " has no member " + name);
        }

        /// <summary>
        /// Builds the path from the root down, for example "Canvas/Login_Panel/Login_frame".
        /// </summary>
        static string Path(GameObject g)
        {
            var parts = new List<string>();
            for (Transform t = g.transform; t != null; t = t.parent) parts.Insert(0, t.gameObject.name);
            return string.Join("/", parts);
        }

        // ---------------------------------------------------------------- actions

        /// <summary>A click or a typed text selects the object first, as Unity's event system does.</summary>
        static GameObject Select(GameObject go)
        {
            // Without an EventSystem in the scene, the object is simply not selected and the
            // action still goes on.
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(go);
            return go;
        }

        /// <summary>
        /// Components are checked in a fixed order: Button, Toggle, then the two input field kinds.
        /// An object with both a Button and a Toggle is therefore clicked as a button.
        /// </summary>
        static void Click(GameObject go)
        {
            // Clicking an inactive object is an error rather than a silent no-op.
            if (!go.activeInHierarchy) throw new InvalidOperationException(go.name + " is not active");
            Select(go);
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            if (button != null)
            {
                // A button that is not interactable throws, but the toggle branch below flips the
                // toggle regardless of its interactable state.
                if (!button.interactable) throw new InvalidOperationException(go.name + " is not interactable");
                // This invokes the listeners directly; no pointer events are raised.
                button.onClick.Invoke();
            }
            else if (toggle != null) toggle.isOn = !toggle.isOn;
            else if (go.GetComponent<InputField>() is InputField f) f.Select();
            else if (go.GetComponent<TMP_InputField>() is TMP_InputField tf) tf.Select();
            else throw new InvalidOperationException(go.name + " has nothing to click");
        }

        static void Type(GameObject go, string text)
        {
            Select(go);
            // The whole text is replaced, not appended to.
            if (go.GetComponent<InputField>() is InputField f) f.text = text;
            else if (go.GetComponent<TMP_InputField>() is TMP_InputField tf) tf.text = text;
            else throw new InvalidOperationException(go.name + " is no input field");
        }

        static void Choose(GameObject go, string choice)
        {
            Select(go);
            // A choice that parses as an integer is always used as an index, so an option whose
            // label is "3" cannot be picked by that label. An unknown label gives -1 from
            // FindIndex.
            if (go.GetComponent<Dropdown>() is Dropdown d)
                d.value = int.TryParse(choice, out int i) ? i : d.options.FindIndex(o => o.text == choice);
            else if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown td)
                td.value = int.TryParse(choice, out int j) ? j : td.options.FindIndex(o => o.text == choice);
            else throw new InvalidOperationException(go.name + " is no dropdown");
        }

        static void Trigger(GameObject target, GameObject other, bool enter)
        {
            string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
            // Each side receives the other side's Collider, which is null when that object has
            // none.
            Player.SendMessage(target, message, other.GetComponent<Collider>());
            Player.SendMessage(other, message, target.GetComponent<Collider>());
        }

        static void Drag(GameObject go, GameObject onto)
        {
            // The pointer position is the target's transform position, and delta covers the whole
            // distance in one step. From (100,0) onto (300,50) the delta is (200,50).
            var data = new PointerEventData(EventSystem.current) { position = onto.transform.position };
            Vector2 start = go.transform.position;
            data.delta = data.position - start;
            // Only handlers on the dragged object itself are called, not those on its parents, and
            // each phase is one frame apart.
            foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            Player.Frame();
            foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(data);
            Player.Frame();
            foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        }

        /// <summary>Adds a project component to a new object of the scene, a TextAsset field read from a file.</summary>
        static void Attach(string typeName, IEnumerable<string> fields)
        {
            // Searches the assembly that holds StoreManeger.Login for a MonoBehaviour with this
            // simple name, and takes the first match.
            Type type = typeof(StoreManeger.Login).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(MonoBehaviour).IsAssignableFrom(t))
                ?? throw new ArgumentException("no script " + typeName);
            var go = new GameObject(typeName);
            go.SetActive(false);
            Component c = go.AddComponent(type);
            foreach (string f in fields)
            {
                // Each argument is field=path. The split is limited to two parts, so a path may
                // itself contain '='. An argument without '=' throws.
                string[] kv = f.Split('=', 2);
                // The asset is named after the file without its extension, for example "items" for
                // data/items.json.
                Build.Set(c, kv[0], new TextAsset(System.IO.File.ReadAllText(kv[1])) { name = System.IO.Path.GetFileNameWithoutExtension(kv[1]) });
            }
            go.SetActive(true);
        }

        // ---------------------------------------------------------------- reading

        static string Show(string target)
        {
            // Components, including Transforms, are reported through their GameObject. Other
            // values go to Describe.
            object v = Value(target);
            if (v is Component comp && !(v is Transform)) v = comp.gameObject;
            if (v is Transform tr) v = tr.gameObject;
            if (!(v is GameObject go)) return target + ": " + Describe(v);
            // For a button built by Build.Button the output reads like: Btn_Login: active=true
            // text="Login" interactable=true children=1. The text comes from its child Text.
            var sb = new StringBuilder(target + ": active=" + (go.activeInHierarchy ? "true" : "false"));
            string text = TextOf(go);
            if (text != null) sb.Append(" text=\"" + text + "\"");
            if (go.GetComponent<Toggle>() is Toggle t) sb.Append(" on=" + (t.isOn ? "true" : "false"));
            if (go.GetComponent<Slider>() is Slider s) sb.Append(" value=" + s.value.ToString(Inv));
            if (go.GetComponent<Dropdown>() is Dropdown d) sb.Append(" value=" + d.value + " options=[" + string.Join("|", d.options.Select(o => o.text)) + "]");
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown td) sb.Append(" value=" + td.value + " options=[" + string.Join("|", td.options.Select(o => o.text)) + "]");
            if (go.GetComponent<Button>() is Button b) sb.Append(" interactable=" + (b.interactable ? "true" : "false"));
            if (go.transform.childCount > 0) sb.Append(" children=" + go.transform.childCount);
            return sb.ToString();
        }

        /// <summary>The object's own text, else the first text of its children.</summary>
        public static string TextOf(GameObject go)
        {
            // The object's own input fields and texts come first. Only then is the first Text
            // among its children tried, inactive ones included, and a child TMP_Text only when
            // there is no child Text.
            if (go.GetComponent<InputField>() is InputField f) return f.text;
            if (go.GetComponent<TMP_InputField>() is TMP_InputField tf) return tf.text;
            if (go.GetComponent<Text>() is Text t) return t.text;
            if (go.GetComponent<TMP_Text>() is TMP_Text tt) return tt.text;
            var child = go.GetComponentsInChildren<Text>(true).FirstOrDefault();
            if (child != null) return child.text;
            return go.GetComponentsInChildren<TMP_Text>(true).FirstOrDefault()?.text;
        }

        /// <summary>
        /// Strings are checked before IEnumerable because a string is itself enumerable. A
        /// List&lt;int&gt; of 1 and 2 prints as "[1, 2]".
        /// </summary>
        static string Describe(object v)
        {
            if (v == null) return "null";
            if (v is string s) return "\"" + s + "\"";
            if (v is bool b) return b ? "true" : "false";
            if (v is IFormattable fm) return fm.ToString(null, Inv);
            if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Describe)) + "]";
            return v.ToString();
        }

        /// <summary>
        /// Prints the paths of active objects, one per line. The filter is a case-insensitive
        /// substring, so "login" matches "Canvas/Login_Panel".
        /// </summary>
        static string List(string filter)
        {
            // Inactive objects never appear here, even though Target can still find them.
            var lines = Player.AllObjects().Where(g => g.activeInHierarchy).Select(Path)
                .Where(p => filter == null || p.Contains(filter, StringComparison.OrdinalIgnoreCase));
            return string.Join("\n", lines);
        }
    }
}
