// Stand-in for the Unity engine: assets and the plain components that the scripts touch.
// AudioSource stands in for the audio device and names each clip it plays on standard output.
using System;

namespace UnityEngine {
    public class AudioClip : Object { }
    public class Sprite : Object { }
    public class Material : Object {
        public Color color = Color.white;
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public void Play() { PlayOneShot(clip); }
        public void PlayOneShot(AudioClip sound) { Console.WriteLine("Sound: " + (sound == null ? "none" : sound.name)); }
    }

    public class MeshRenderer : Component {
        [SerializeField] Material m_Material;
        bool ownMaterial;
        /// <summary>As in Unity, the first read gives this renderer a copy of its own.</summary>
        public Material material {
            get {
                if (!ownMaterial && m_Material != null) {
                    m_Material = new Material { name = m_Material.name, color = m_Material.color };
                    ownMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; ownMaterial = true; }
        }
    }

    public class Collider : Behaviour { }
    public class Canvas : Behaviour { }
}
