// Stand-in for part of Unity: rendering. Renderers, materials, shaders, textures, meshes, lights and line
// renderers keep the values set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Shader : Object
    {
        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>Any shader name is found: a shader object that carries the name.</summary>
        public static Shader Find(string name)
        {
            return new Shader(name);
        }

        private static readonly Dictionary<string, Matrix4x4> s_GlobalMatrices = new Dictionary<string, Matrix4x4>();

        public static void SetGlobalMatrix(string name, Matrix4x4 mat)
        {
            s_GlobalMatrices[name] = mat;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>The stand-in's shaders declare every property (unset ones read their default).</summary>
        public bool HasProperty(string propertyName)
        {
            return true;
        }

        /// <summary>A color never set reads white, as the usual shaders' default.</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color color)
        {
            m_Colors[propertyName] = color;
        }

        public void SetFloat(string propertyName, float value)
        {
            m_Floats[propertyName] = value;
        }

        private Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_Textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_Textures[propertyName] = texture;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Mesh : Object
    {
        public Vector3[] normals = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        /// <summary>The filter's own mesh, made empty on first use when none was set.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        private bool m_Instanced;

        public bool enabled = true;
        public bool useLightProbes;
        public bool receiveShadows = true;

        /// <summary>Nothing is drawn: visible when enabled on an active object.</summary>
        public bool isVisible
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                m_Instanced = false;
            }
        }

        /// <summary>The renderer's own copy of its material, made on first use (a default one when it has none).</summary>
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader.Find("Standard"));
                }
                else if (!m_Instanced)
                {
                    m_Material = new Material(m_Material);
                }
                m_Instanced = true;
                return m_Material;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>World box: no meshes are shipped, so the unit box under the transform (as a cube primitive).</summary>
        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds b = new Bounds(m.MultiplyPoint3x4(Vector3.zero), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? 0.5f : -0.5f, (i & 2) != 0 ? 0.5f : -0.5f, (i & 4) != 0 ? 0.5f : -0.5f)));
                }
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        private float m_StartWidth;
        private float m_EndWidth;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref m_Positions, count);
        }

        public void SetWidth(float start, float end)
        {
            m_StartWidth = start;
            m_EndWidth = end;
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
        public float shadowStrength = 1f;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static bool fog;
    }

    public static class QualitySettings
    {
        private static int s_Level = 3;

        public static int vSyncCount = 1;
        public static int antiAliasing;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = index;
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public class LightProbes : Object
    {
        public Rendering.SphericalHarmonicsL2[] bakedProbes = new Rendering.SphericalHarmonicsL2[0];
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes = new LightProbes();
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Light probe coefficients: none are baked here, so scaling keeps nothing.</summary>
    public struct SphericalHarmonicsL2
    {
        public static SphericalHarmonicsL2 operator *(SphericalHarmonicsL2 lhs, float rhs)
        {
            return lhs;
        }
    }
}
