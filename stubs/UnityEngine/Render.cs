// Stand-in for the Unity engine (UnityEngine): assets, renderers, lights, cameras, animators,
// particles and audio keep their state only; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Mesh : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[1];
        [NonSerialized] bool _ownsMaterials;

        public Material sharedMaterial { get => sharedMaterials[0]; set => sharedMaterials[0] = value; }

        // The first use gives this renderer its own copies of its materials.
        public Material[] materials
        {
            get
            {
                if (!_ownsMaterials)
                {
                    _ownsMaterials = true;
                    // Copies keep the source name here, while Unity names each copy it makes with
                    // an " (Instance)" suffix.
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
                }
                return (Material[])sharedMaterials.Clone();
            }
        }

        public Material material { get => materials[0]; set { sharedMaterials[0] = value; _ownsMaterials = true; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1, endWidth = 1;
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        // The active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> _parameters;

        Dictionary<string, object> Parameters => _parameters ??= new Dictionary<string, object>();

        /// <summary>
        /// Any name reads false or 0 until set, and any name can be set; Unity's Animator knows
        /// only the parameters its controller defines and warns on others.
        /// </summary>
        public bool GetBool(string name) => Parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetBool(string name, bool value) => Parameters[name] = value;
        public float GetFloat(string name) => Parameters.TryGetValue(name, out object v) ? (float)v : 0;
        public void SetFloat(string name, float value) => Parameters[name] = value;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public Color startColor = Color.white;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient startColor { get => new MinMaxGradient(_system.startColor); set => _system.startColor = value.color; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool loop;
        [NonSerialized] double _startTime = double.NegativeInfinity;

        // Playing until the clip's length has passed, or until stopped when looping.
        public bool isPlaying => clip != null && (loop ? !double.IsNegativeInfinity(_startTime) : Engine.time < _startTime + clip.length);

        /// <summary>
        /// Play only records the start time, and isPlaying counts the clip's length at normal speed
        /// whatever the pitch; in Unity a higher pitch ends the clip sooner.
        /// </summary>
        public void Play() => _startTime = Engine.time;
        public void Stop() => _startTime = double.NegativeInfinity;
    }
}
