// Stand-in for the Unity engine: objects, components and the hierarchy, written from the
// project's calls. No rendering, physics or layout; EngineHost runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>
    /// No == operator is defined here, so a destroyed object still compares unequal to null in this
    /// stub, unlike Unity, whose overloaded == reports a destroyed object as null.
    /// </summary>
    public class Object {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return (T)EngineHost.Clone(original, parent);
        }

        /// <summary>The object leaves the scene at the end of the frame.</summary>
        public static void Destroy(Object obj) {
            EngineHost.destroyQueue.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type) {
            foreach (var go in EngineHost.objects) {
                if (go.activeInHierarchy) {
                    foreach (var c in go.components) {
                        if (type.IsInstanceOfType(c)) return c;
                    }
                }
            }
            return null;
        }

        public override string ToString() {
            return name + " (" + GetType().Name + ")";
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;

        public Transform transform { get; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name) {
            this.name = name;
            // Each GameObject gets a RectTransform in this stub, while a plain new GameObject in
            // Unity gets a Transform.
            transform = new RectTransform();
            Attach(transform);
            EngineHost.objects.Add(this);
        }

        internal void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
        }

        public void SetActive(bool value) {
            if (active == value) return;
            active = value;
            if (value) {
                EngineHost.Awaken(this);
            } else {
                EngineHost.coroutines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
            }
        }

        public T AddComponent<T>() where T : Component {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            // No Awake is called here, while Unity calls Awake at once on a component added to an
            // active object; Start still runs on the next Frame in this stub.
            Attach(c);
            return c;
        }

        public T GetComponent<T>() {
            foreach (var c in components) {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>() {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++) {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public void SendMessage(string methodName) {
            foreach (var c in components.ToArray()) {
                if (c is MonoBehaviour) EngineHost.Call(c, methodName);
            }
        }
    }

    public class Component : Object {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour {
        /// <summary>Runs the routine up to its first yield now; EngineHost resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) {
            var run = new EngineHost.Routine { owner = this, body = routine };
            EngineHost.coroutines.Add(run);
            EngineHost.Step(run);
        }
    }

    public class Transform : Component {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public int childCount { get { return children.Count; } }

        public Transform parent {
            get { return parentTransform; }
            set {
                if (parentTransform != null) parentTransform.children.Remove(this);
                // Only the parent link changes here and localPosition is kept, while Unity's
                // parent setter keeps the world position and changes the local one.
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Transform GetChild(int index) {
            return children[index];
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
    }
}
