// Stand-in for the Unity engine: the UI components, UnityEvent, SceneManager and the Assertions
// namespace that the scripts import.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Assertions {
    /// <summary>Empty: the scripts import the namespace and call nothing in it.</summary>
    public static class Assert { }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        internal List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>The scene is swapped at the end of the frame.</summary>
        public static void LoadScene(string sceneName) {
            if (!EngineHost.scenes.ContainsKey(sceneName)) {
                // An unknown scene name throws here, while Unity logs an error and loads nothing.
                throw new ArgumentException("No scene is registered under the name " + sceneName);
            }
            EngineHost.pendingScene = sceneName;
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;
        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Image : Behaviour {
        public Sprite sprite;
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class InputField : Behaviour {
        [SerializeField] string m_Text = "";
        public Text textComponent;
        public string text {
            get { return m_Text; }
            set {
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
            }
        }
    }

    public class Toggle : Behaviour {
        public bool isOn = true;
    }

    public class Button : Behaviour {
        [SerializeField] UnityEvent m_OnClick = new UnityEvent();
        public UnityEvent onClick { get { return m_OnClick; } }
    }
}
