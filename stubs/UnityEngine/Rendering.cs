// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): cameras, renderers, materials, render settings, Animator.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // Nothing renders here, so no camera has a target texture.
        public RenderTexture targetTexture { get; }

        // The first enabled camera on a live object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in PlayerLoop.LiveObjects())
                {
                    Camera camera = g.GetComponent<Camera>();
                    if (camera != null && camera.enabled && g.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private Material[] _materials = new Material[0];
        [SerializeField]
        private Bounds _bounds;
        [SerializeField]
        private int _lightmapIndex = -1;
        [SerializeField]
        private Vector4 _lightmapScaleOffset = new Vector4(1, 1, 0, 0);
        private bool _ownMaterials;

        // A host or test gives a model's size here (world space); zero by default.
        public Bounds bounds
        {
            get { return _bounds; }
            set { _bounds = value; }
        }

        public int lightmapIndex
        {
            get { return _lightmapIndex; }
            set { _lightmapIndex = value; }
        }

        public Vector4 lightmapScaleOffset
        {
            get { return _lightmapScaleOffset; }
            set { _lightmapScaleOffset = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set
            {
                _materials = value;
                _ownMaterials = false;
            }
        }

        // The first read makes this renderer its own copies of the shared materials, in a new array, so
        // the array given to sharedMaterials is never changed.
        public Material[] materials
        {
            get
            {
                if (!_ownMaterials)
                {
                    Material[] copies = new Material[_materials.Length];
                    for (int i = 0; i < _materials.Length; i++)
                    {
                        copies[i] = _materials[i] == null ? null : (Material)_materials[i].CloneObject();
                    }
                    _materials = copies;
                    _ownMaterials = true;
                }
                return (Material[])_materials.Clone();
            }
        }

        public Material material
        {
            get { return _materials.Length > 0 ? materials[0] : null; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return _colors.TryGetValue(name, out Color c) ? c : default(Color);
        }

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return _textures.TryGetValue(name, out Texture t) ? t : null;
        }

        internal override Object CloneObject()
        {
            Material copy = new Material(shader);
            copy.name = name + " (Instance)";
            foreach (KeyValuePair<string, Color> pair in _colors)
            {
                copy._colors[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, Texture> pair in _textures)
            {
                copy._textures[pair.Key] = pair.Value;
            }
            return copy;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        // Every name is found: the same Shader object per name.
        public static Shader Find(string name)
        {
            // Unity's Find gives null for a name it has no shader for; this stub never gives null.
            if (!_shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader();
                shader.name = name;
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public sealed class Cubemap : Texture
    {
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public sealed class RenderSettings : Object
    {
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; }
        public static Color ambientLight { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static SphericalHarmonicsL2 ambientProbe { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Cubemap customReflection { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int defaultReflectionResolution { get; set; }
        public static float flareFadeSpeed { get; set; }
        public static float flareStrength { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogEndDistance { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float haloStrength { get; set; }
        public static int reflectionBounces { get; set; }
        public static float reflectionIntensity { get; set; }
        public static Material skybox { get; set; }
    }

    public sealed class DynamicGI
    {
        /// <summary>
        /// Empty here, so nothing is recomputed; in Unity this call updates the scene's environment
        /// lighting from the current RenderSettings.
        /// </summary>
        public static void UpdateEnvironment()
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        /// <summary>
        /// Any name is stored and read back here; Unity's Animator only takes parameters its
        /// controller defines and warns about other names.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return _bools.TryGetValue(name, out bool value) && value;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Trilight = 1,
        Flat = 3,
        Custom = 4
    }

    public enum DefaultReflectionMode
    {
        Skybox = 0,
        Custom = 1
    }

    /// <summary>
    /// Empty here, so an ambientProbe carries no lighting data; Unity's struct holds the probe's
    /// spherical harmonics coefficients.
    /// </summary>
    public struct SphericalHarmonicsL2
    {
    }
}
