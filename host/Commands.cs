using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.Host
{
    /// <summary>A player's taps as typed commands: press, click, type, key, wait, screen, quit.</summary>
    public class Commands
    {
        readonly TextWriter output;
        public bool quit;

        public Commands(TextWriter output) { this.output = output; }

        public void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            string[] parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "press": Press(rest); break;
                    case "call": Call(rest); break;
                    case "click": Click(rest); break;
                    case "type": Type(rest); break;
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                    case "wait": Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); return;
                    case "screen": output.Write(Screen()); return;
                    case "quit": quit = true; return;
                    case "invoke": Invoke(rest); break;
                    case "inspect": output.WriteLine(Inspect(rest)); return;
                    default: output.WriteLine("unknown command: " + parts[0]); return;
                }
            }
            catch (Exception ex)
            {
                var cause = ex is TargetInvocationException ? ex.InnerException : ex;
                output.WriteLine("error: " + cause.Message);
                if (!(cause is ArgumentException)) Debug.LogException(cause);
            }
            Engine.Step();
        }

        /// <summary>press Type.Method [args]: an inspector-wired button, the scene's instance of Type.</summary>
        void Press(string rest) { Press(rest, null); }

        /// <summary>call path Type.Method [args]: what the engine would call on that object's component (physics
        /// and collisions are not simulated: a hit, a trigger entered).</summary>
        void Call(string rest)
        {
            string[] parts = rest.Split(new[] { ' ' }, 2);
            GameObject go = Find(parts[0]) ?? throw new ArgumentException("no object " + parts[0]);
            Press(parts.Length > 1 ? parts[1] : "", go);
        }

        void Press(string rest, GameObject on)
        {
            string[] words = rest.Split(' ');
            int dot = words[0].LastIndexOf('.');
            string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
            Type type = GameScene.GameAssembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName)
                ?? throw new ArgumentException("no type " + typeName);
            var target = (on != null ? on.GetComponent(type) : UnityEngine.Object.FindObjectOfType(type, true)) ?? throw new ArgumentException("no " + typeName + " in the scene");
            string[] args = words.Skip(1).ToArray();
            // The engine calls its messages (OnTriggerEnter) whatever their access.
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | (on != null ? BindingFlags.NonPublic : 0))
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new ArgumentException("no " + typeName + "." + methodName + " taking " + args.Length + " arguments");
            object[] values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i])
                : typeof(Component).IsAssignableFrom(p.ParameterType) ? (Find(args[i]) ?? throw new ArgumentException("no object " + args[i])).GetComponent(p.ParameterType)
                : Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            method.Invoke(target, values);
        }

        /// <summary>invoke Type.Method: the scene's instance of Type calls its own method by name, as MonoBehaviour.Invoke
        /// does (private methods too: a developer's test component).</summary>
        void Invoke(string rest)
        {
            int dot = rest.LastIndexOf('.');
            string typeName = dot > 0 ? rest.Substring(0, dot) : rest;
            Type type = GameScene.GameAssembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName)
                ?? throw new ArgumentException("no type " + typeName);
            var target = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(type, true) ?? throw new ArgumentException("no " + typeName + " in the scene");
            target.Invoke(rest.Substring(dot + 1), 0f);
        }

        /// <summary>inspect Type: the scene's instance of Type as the Inspector shows it (its serialized fields).</summary>
        static string Inspect(string typeName)
        {
            Type type = GameScene.GameAssembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName)
                ?? throw new ArgumentException("no type " + typeName);
            var target = UnityEngine.Object.FindObjectOfType(type, true) ?? throw new ArgumentException("no " + typeName + " in the scene");
            return JsonUtility.ToJson(target, true);
        }

        /// <summary>click path: a button wired in code, or an IMGUI button by its label.</summary>
        void Click(string path)
        {
            GameObject go = Find(path);
            if (go == null && !GUI.LastDrawn.Any(l => l.Trim() == "Button: " + path || l.EndsWith("]: " + path))) throw new ArgumentException("no object or IMGUI button " + path);
            if (go == null) { GUI.PressButton(path); return; }
            Button button = go.GetComponent<Button>() ?? throw new ArgumentException(path + " has no Button");
            if (!button.Press()) output.WriteLine(path + " is not shown or not interactable");
        }

        void Type(string rest)
        {
            string[] parts = rest.Split(new[] { ' ' }, 2);
            GameObject go = Find(parts[0]) ?? throw new ArgumentException("no object " + parts[0]);
            InputField field = go.GetComponent<InputField>() ?? throw new ArgumentException(parts[0] + " has no InputField");
            field.Type(parts.Length > 1 ? parts[1] : "");
        }

        /// <summary>An object by its path from a root object, e.g. MainMenu/Footer/ShopBtn; a root name ending in [n] is
        /// the n-th root of that name (from 0), e.g. targetPrefab[1].</summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split(new[] { '/' }, 2);
            Transform root = Named(UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null), names[0]);
            if (root == null) return null;
            Transform found = names.Length > 1 ? FindBelow(root, names[1]) : root;
            return found == null ? null : found.gameObject;
        }

        /// <summary>A path below an object; a name ending in [n] is the n-th child of that name (from 0), e.g.
        /// Map/parent/prefabItem(Clone)[1]/btn.</summary>
        static Transform FindBelow(Transform from, string path)
        {
            foreach (string name in path.Split('/'))
            {
                if (from == null) return null;
                from = Named(Enumerable.Range(0, from.childCount).Select(from.GetChild), name);
            }
            return from;
        }

        /// <summary>The first of the objects with that name, or with name[n] the n-th (from 0).</summary>
        static Transform Named(System.Collections.Generic.IEnumerable<Transform> objects, string name)
        {
            int open = name.LastIndexOf('[');
            int n = 0;
            if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out n)) name = name.Substring(0, open);
            return objects.Where(t => t.name == name).Skip(n).FirstOrDefault();
        }

        /// <summary>What the player sees: the shown pages, popups and other objects with their visible texts,
        /// and the IMGUI window.</summary>
        public static string Screen()
        {
            var sb = new System.Text.StringBuilder();
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>(false).Where(t => t.parent == null))
            {
                var page = root.GetComponent<PolicePatrol2.UI.MonoBehaviourUI>();
                var popup = root.GetComponents<MonoBehaviour>().FirstOrDefault(c => page == null && ShowField(c) != null);
                if ((page != null && !page.show) || (popup != null && !(bool)ShowField(popup).GetValue(popup))) continue;
                // A panel whose Animator last played its "Hide" state shows none of its texts.
                var texts = root.GetComponentsInChildren<Text>().Where(t => t.enabled && t.text.Trim().Length > 0
                    && (t.GetComponentInParent<Animator>() == null || t.GetComponentInParent<Animator>().lastState != "Hide")).ToList();
                var fields = root.GetComponentsInChildren<InputField>();
                if (texts.Count == 0 && fields.Length == 0 && page == null && popup == null) continue;
                sb.AppendLine("[" + root.name + (page != null ? " page]" : popup != null ? " popup]" : "]"));
                foreach (var field in fields) sb.AppendLine("  " + Path(field.transform) + " (input): " + field.text);
                foreach (var text in texts) sb.AppendLine("  " + Path(text.transform) + ": " + text.text);
            }
            if (GUI.LastDrawn.Count > 0)
            {
                sb.AppendLine("[GUI]");
                foreach (var item in GUI.LastDrawn) sb.AppendLine("  " + item);
            }
            return sb.ToString();
        }

        /// <summary>The `show` flag a page or popup keeps.</summary>
        static FieldInfo ShowField(MonoBehaviour c)
        {
            return c.GetType().GetField("show", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
    }
}
