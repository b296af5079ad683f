// Stand-in for UnityEngine's renderers, Material, Shader, Mesh, MeshFilter, Light, RenderSettings and QualitySettings (Unity is not on this machine): value holders, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        bool materialIsInstance;

        public bool enabled = true;

        /// <summary>The material shared with other renderers; setting it drops this renderer's own copy.</summary>
        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; materialIsInstance = false; }
        }

        /// <summary>This renderer's own material: the first read copies the shared one, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!materialIsInstance && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    materialIsInstance = true;
                }
                return m_Material;
            }
            set { m_Material = value; materialIsInstance = true; }
        }

        /// <summary>Nothing is drawn here: a renderer counts as seen while it is enabled on an active object.</summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader;

        Material() { }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var c) ? c : Color.white; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class Shader : Object
    {
        Shader() { }
    }

    public class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Color[] m_Colors = new Color[0];

        public Mesh() { }

        /// <summary>Copies, as Unity hands out: changing the returned array changes nothing until it is set back.</summary>
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = Color.gray;
    }

    public static class QualitySettings
    {
        static int level;

        /// <summary>Unity's default quality levels.</summary>
        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}
