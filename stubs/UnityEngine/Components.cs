// Stand-in for the Unity engine (not Unity): plain components and assets. Nothing is drawn or played:
// each keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume = 1, pitch = 1;
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>
        /// A pin-hole projection on Screen.width x Screen.height; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + p.x / p.z * focal, Screen.height / 2f + p.y / p.z * focal, p.z);
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
        public float normalizedTime;

        public bool IsName(string name) { return Animator.StringToHash(name) == shortNameHash; }
    }

    /// <summary>
    /// CrossFade makes the state current at once; every clip lasts 1 s of scaled time.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] int state;
        [NonSerialized] float since;

        public void CrossFade(string stateName, float transitionDuration)
        {
            state = StringToHash(stateName);
            since = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { shortNameHash = state, normalizedTime = Time.time - since };
        }

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name)
                hash = hash * 31 + c;
            return hash;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] shared = new Material[1];
        [NonSerialized] bool instanced;

        public Material sharedMaterial { get { return shared[0]; } set { shared = new[] { value }; } }

        /// <summary>
        /// The renderer's own copy, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared.Select(m => m == null ? new Material((Shader)null) : new Material(m)).ToArray();
                    instanced = true;
                }
                return shared[0];
            }
            set { sharedMaterial = value; instanced = true; }
        }

        public Material[] materials { get { return shared; } set { shared = value; instanced = true; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int subMeshCount = 1;

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true); }

        /// <summary>
        /// Joins the instances' vertices through their matrices; one submesh each unless merged.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            vertices = combine.SelectMany(c => c.mesh.vertices.Select(v => c.transform.MultiplyPoint3x4(v))).ToArray();
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
        }
    }

    public class Shader : Object
    {
        static readonly HashSet<string> registered = new HashSet<string>();
        static readonly List<string> properties = new List<string>();

        public static void Register(string name) { registered.Add(name); }

        public static Shader Find(string name) { return registered.Contains(name) ? new Shader { name = name } : null; }

        public static int PropertyToID(string name)
        {
            if (!properties.Contains(name))
                properties.Add(name);
            return properties.IndexOf(name);
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Vector2 mainTextureScale = Vector2.one;
        public int renderQueue = 2000;
        readonly Dictionary<int, float> values = new Dictionary<int, float>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            color = source.color;
            mainTextureScale = source.mainTextureScale;
            renderQueue = source.renderQueue;
            values = new Dictionary<int, float>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public float GetFloat(int nameID) { return values.TryGetValue(nameID, out float value) ? value : 0; }
        public void SetInt(string name, int value) { SetFloat(Shader.PropertyToID(name), value); }
        public int GetInt(string name) { return (int)GetFloat(Shader.PropertyToID(name)); }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    public class Texture2D : Object
    {
        internal Color[] pixels;

        public int width { get; internal set; }
        public int height { get; internal set; }

        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

        /// <summary>
        /// y = 0 is the bottom row; coordinates out of range are clamped.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object { }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
