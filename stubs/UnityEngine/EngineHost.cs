// Stand-in for the Unity engine: the frame loop, scene loading, cloning, and the stand-in's own
// controls (click, type, key, the screen as text, and a console that runs them from stdin).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine {
    public static class EngineHost {
        internal class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public float until;
            public int frame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Routine> coroutines = new List<Routine>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        static HashSet<string> nextKeys = new HashSet<string>();
        static bool building;
        static int frameCount;

        public static string SceneName { get; private set; }

        public static void Register(string sceneName, Action builder) {
            scenes[sceneName] = builder;
        }

        /// <summary>Unloads the current scene at once and builds the named one.</summary>
        public static void Load(string sceneName) {
            if (!scenes.ContainsKey(sceneName)) {
                throw new ArgumentException("No scene is registered under the name " + sceneName);
            }
            pendingScene = null;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            SceneName = sceneName;
            building = true;
            try { scenes[sceneName](); } finally { building = false; }
            foreach (var go in objects.Where(o => o.transform.parent == null).ToArray()) Awaken(go);
        }

        public static void Frame() {
            frameCount++;
            Time.time += Time.deltaTime;
            Input.down = nextKeys;
            nextKeys = new HashSet<string>();
            var behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
            foreach (var b in behaviours) {
                if (!b.started && Runs(b)) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in behaviours) {
                if (b.started && Runs(b)) Call(b, "Update");
            }
            foreach (var r in coroutines.ToArray()) {
                // A yielded value other than null, WaitForSeconds or WaitForEndOfFrame, such as a
                // nested IEnumerator, is never due in this stub, so the routine never resumes,
                // while Unity waits for the nested routine and then goes on.
                bool due = r.wait is WaitForSeconds ? Time.time >= r.until : r.wait == null && r.frame < frameCount;
                if (due) Step(r);
            }
            foreach (var r in coroutines.ToArray()) {
                if (r.wait is WaitForEndOfFrame) Step(r);
            }
            foreach (var obj in destroyQueue.ToArray()) {
                // Destroying a component takes its whole GameObject away in this stub, while
                // Unity's Destroy on a component removes only that component.
                var go = obj as GameObject ?? (obj as Component)?.gameObject;
                if (go != null && !go.destroyed) DestroyNow(go);
            }
            destroyQueue.Clear();
            if (pendingScene != null) Load(pendingScene);
        }

        static bool Runs(Behaviour b) {
            return b.enabled && !b.gameObject.destroyed && b.gameObject.activeInHierarchy;
        }

        internal static void Step(Routine r) {
            r.frame = frameCount;
            bool alive;
            try {
                alive = !r.owner.gameObject.destroyed && r.owner.gameObject.activeInHierarchy && r.body.MoveNext();
            } catch (Exception e) {
                Debug.Log(e);
                alive = false;
            }
            if (!alive) {
                coroutines.Remove(r);
                return;
            }
            r.wait = r.body.Current;
            if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
        }

        /// <summary>Calls a script's own lifecycle or message method, public or private.</summary>
        internal static void Call(Component c, string methodName) {
            MethodInfo method = null;
            for (var t = c.GetType(); method == null && t != null; t = t.BaseType) {
                method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            }
            if (method == null) return;
            try {
                method.Invoke(c, null);
            } catch (TargetInvocationException e) {
                Debug.Log(c.GetType().Name + "." + methodName + ": " + e.InnerException);
            }
        }

        internal static void Awaken(GameObject go) {
            if (building || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) {
                if (!c.awoken && c is MonoBehaviour) {
                    c.awoken = true;
                    // No OnEnable or OnDisable is ever sent in this stub, while Unity calls
                    // OnEnable right after Awake and each time a behaviour is enabled.
                    Call(c, "Awake");
                }
            }
            foreach (var child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        static void DestroyNow(GameObject go) {
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var c in go.components.ToArray()) {
                if (c.awoken) Call(c, "OnDestroy");
            }
            go.destroyed = true;
            go.transform.parent = null;
            objects.Remove(go);
            coroutines.RemoveAll(r => r.owner.gameObject == go);
        }

        /// <summary>
        /// Copies the object with its children and components. Serialized fields are copied, and a
        /// field that points into the original points to the same part of the copy.
        /// </summary>
        internal static Object Clone(Object original, Transform parent) {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.parent = parent;
            foreach (var pair in map) {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            Awaken(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
            var go = new GameObject(source.name);
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            foreach (var c in source.components) {
                if (c is Transform t) {
                    var rt = (RectTransform)go.transform;
                    var st = (RectTransform)t;
                    rt.localPosition = st.localPosition;
                    rt.localScale = st.localScale;
                    rt.rotation = st.rotation;
                    rt.anchoredPosition = st.anchoredPosition;
                    rt.anchorMin = st.anchorMin;
                    rt.anchorMax = st.anchorMax;
                    map[c] = rt;
                } else {
                    var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(nc);
                    map[c] = nc;
                }
            }
            foreach (var child in source.transform.children) {
                CopyTree(child.gameObject, map).transform.parent = go.transform;
            }
            return go;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType) {
                foreach (var f in t.GetFields(flags)) {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (serialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) {
                        f.SetValue(to, MapValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static object MapValue(object value, Dictionary<Object, Object> map) {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array) {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            // Every listener is carried over to the copy here, including those added at run time
            // with AddListener, while Unity's Instantiate copies only the persistent listeners set
            // in the editor.
            if (value is UnityEvent e) {
                var copy = new UnityEvent();
                foreach (var call in e.calls) {
                    copy.AddListener(call.Target is Object target && map.ContainsKey(target)
                        ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map[target], call.Method)
                        : call);
                }
                return copy;
            }
            // A List or other reference value is handed over unchanged, so the copy shares it with
            // the original, while Unity serializes List fields and serializable classes and gives
            // the copy its own.
            return value;
        }

        // ---- the stand-in's own controls ----

        static IEnumerable<GameObject> Shown() {
            var list = new List<GameObject>();
            void Walk(GameObject go) {
                if (!go.activeSelf) return;
                list.Add(go);
                foreach (var child in go.transform.children) Walk(child.gameObject);
            }
            foreach (var root in objects.Where(o => o.transform.parent == null).ToArray()) Walk(root);
            return list;
        }

        static bool Clickable(GameObject go) {
            return go.components.Any(c => (c is Button || c is Toggle || c is InputField || c is Collider) && ((Behaviour)c).enabled);
        }

        static GameObject Find(string target) {
            var clickable = Shown().Where(Clickable).ToList();
            if (int.TryParse(target, out int n) && n >= 1 && n <= clickable.Count) return clickable[n - 1];
            var found = clickable.FirstOrDefault(o => Matches(o, target.Split('/')));
            if (found == null) throw new InvalidOperationException("Nothing clickable is called " + target);
            return found;
        }

        /// <summary>A name, or a path of names ending in the object's own ("Hand/Card(Clone)").</summary>
        static bool Matches(GameObject go, string[] path) {
            var t = go.transform;
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent) {
                if (t == null || t.gameObject.name != path[i]) return false;
            }
            return true;
        }

        /// <summary>Presses a Button, flips a Toggle, or sends OnMouseDown where a Collider is.</summary>
        public static void Click(string target) {
            var go = Find(target);
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            if (button != null) button.onClick.Invoke();
            else if (toggle != null) toggle.isOn = !toggle.isOn;
            else if (go.GetComponent<Collider>() != null) go.SendMessage("OnMouseDown");
        }

        public static void TypeInto(string target, string text) {
            var field = Find(target).GetComponent<InputField>();
            if (field == null) throw new InvalidOperationException(target + " is not an input field");
            field.text = text;
        }

        /// <summary>Input.GetKeyDown answers true for the key in the next frame.</summary>
        public static void Key(string key) {
            nextKeys.Add(key.ToLowerInvariant());
        }

        /// <summary>The scene's name and each shown object with a text, a sprite, or a click.</summary>
        public static string Screen() {
            var sb = new StringBuilder("== " + SceneName + " ==\n");
            int n = 0;
            var shown = Shown().ToList();
            var lines = new Dictionary<GameObject, List<string>>();
            foreach (var go in shown) {
                var parts = new List<string>();
                foreach (var c in go.components) {
                    if (c is Text t && t.enabled) parts.Add("\"" + t.text + "\"");
                    if (c is Image i && i.enabled && i.sprite != null) parts.Add("<" + i.sprite.name + ">");
                    if (c is Toggle g) parts.Add(g.isOn ? "[x]" : "[ ]");
                }
                if (parts.Count == 0 && !Clickable(go)) continue;
                lines[go] = parts;
                // the parents are listed too, so that each line stands under its own
                for (var p = go.transform.parent; p != null && !lines.ContainsKey(p.gameObject); p = p.parent) {
                    lines[p.gameObject] = new List<string>();
                }
            }
            foreach (var go in shown.Where(lines.ContainsKey)) {
                var parts = lines[go];
                bool click = Clickable(go);
                int depth = 0;
                for (var p = go.transform.parent; p != null; p = p.parent) depth++;
                sb.Append(new string(' ', depth * 2)).Append(click ? "[" + ++n + "] " : "").Append(go.name);
                if (parts.Count > 0) sb.Append(": ").Append(string.Join(" ", parts));
                sb.Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads the first scene and runs about 60 frames a second, reading look, click N|NAME,
        /// type N|NAME TEXT, key KEY and quit from standard input.
        /// </summary>
        public static void RunConsole(string firstScene) {
            Load(firstScene);
            var commands = new BlockingCollection<string>();
            new Thread(() => {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();
            Console.WriteLine(Screen());
            while (true) {
                while (commands.TryTake(out var line)) {
                    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0) continue;
                    try {
                        switch (words[0]) {
                            case "quit": return;
                            case "look": Console.WriteLine(Screen()); break;
                            case "click": Click(words[1]); break;
                            case "type": TypeInto(words[1], words.Length > 2 ? words[2] : ""); break;
                            case "key": Key(words[1]); break;
                            default: Console.WriteLine("Commands: look, click N|NAME, type N|NAME TEXT, key KEY, quit"); break;
                        }
                    } catch (Exception e) when (e is InvalidOperationException || e is IndexOutOfRangeException) {
                        Console.WriteLine(e.Message);
                    }
                }
                Frame();
                Thread.Sleep(16);
            }
        }
    }
}
