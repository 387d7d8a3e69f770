// Stand-in for the Unity engine (not Unity's code): record-only renderers, meshes, materials, shaders, textures, sprites, fonts, lights, RenderSettings.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Renderer : Component
    {
        Material shared;
        bool own;

        /// <summary>
        /// Always true and cannot be set in this stub, unlike Unity, where a renderer can be turned
        /// off.
        /// </summary>
        public bool enabled { get; } = true;
        public Material sharedMaterial { get => shared; set { shared = value; own = false; } }

        /// Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!own)
                {
                    shared = shared == null ? new Material((Shader)null) { name = "Default-Material" } : new Material(shared);
                    shared.name += " (Instance)";
                    own = true;
                }
                return shared;
            }
            set => sharedMaterial = value;
        }

        /// A unit cube's world box: the transform's position and lossy scale, rotation left out.
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Shader : Object
    {
        Shader() { }

        /// Any name gives a shader of that name (there is no shader library to miss).
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        static Texture2D white;

        /// <summary>
        /// The format and mip chain are ignored here, unlike Unity, which uses them to choose the
        /// pixel layout and whether mipmaps are allocated.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D whiteTexture => white ??= new Texture2D(4, 4, TextureFormat.RGBA32, true) { name = "UnityWhite" };

        // Record-only: nothing reads pixels back.
        public void SetPixel(int x, int y, Color color) { }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Apply uploads the pixels set so far to
        /// the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object { }

    public class Font : Object { }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        static Material sky;
        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; }

        static RenderSettings() => Reset();

        internal static void Reset()
        {
            ambientLight = new Color(0.212f, 0.227f, 0.259f);
            ambientIntensity = 1f;
            sky = null;
        }

        /// A scene starts with Unity's default skybox material.
        public static Material skybox
        {
            get => sky ??= new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
            set => sky = value;
        }
    }
}
