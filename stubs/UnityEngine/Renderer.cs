// Stand-in for Unity's renderers, Gradient, MeshFilter and DynamicGI (Unity itself cannot be had
// here): nothing is drawn; what would be drawn is kept as state to read back.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private Material m_Material;
        [System.NonSerialized]
        private bool m_OwnsMaterial;
        // The emission last given by DynamicGI.SetEmissive.
        [System.NonSerialized]
        internal Color m_Emissive;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The renderer's own copy of its material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField]
        private Mesh m_Mesh;
        [System.NonSerialized]
        private bool m_OwnsMesh;

        // The filter's own copy of its mesh, made on first use, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!m_OwnsMesh && m_Mesh != null)
                {
                    m_Mesh = m_Mesh.Copy();
                    m_OwnsMesh = true;
                }
                return m_Mesh;
            }
        }
    }

    public static class DynamicGI
    {
        public static void SetEmissive(Renderer renderer, Color color)
        {
            renderer.m_Emissive = color;
        }
    }

    [System.Serializable]
    public struct GradientColorKey
    {
        public Color color;

        public GradientColorKey(Color col, float time)
        {
            color = col;
        }
    }

    [System.Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
        }
    }

    // Colour keys give the colour (their alpha is not used), alpha keys the alpha. A new one is
    // white and opaque from end to end.
    [System.Serializable]
    public class Gradient
    {
        [SerializeField]
        internal GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField]
        internal GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
            m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }

        internal Gradient Copy()
        {
            Gradient g = new Gradient();
            g.SetKeys(m_ColorKeys, m_AlphaKeys);
            return g;
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = { Vector3.zero, Vector3.forward };
        [SerializeField]
        private float m_StartWidth = 1f;
        [SerializeField]
        private float m_EndWidth = 1f;
        [SerializeField]
        private Gradient m_ColorGradient = new Gradient();

        // Growing keeps the positions there are and adds zeros.
        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, Mathf.Max(value, 0)); }
        }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        // Copies both ways.
        public Gradient colorGradient
        {
            get { return m_ColorGradient.Copy(); }
            set { m_ColorGradient = value.Copy(); }
        }

        // The colour and alpha of the gradient's first keys.
        public Color startColor
        {
            get { return KeyColor(0, 0); }
            set { SetKeyColor(0, 0, value); }
        }

        // The colour and alpha of the gradient's last keys.
        public Color endColor
        {
            get { return KeyColor(m_ColorGradient.m_ColorKeys.Length - 1, m_ColorGradient.m_AlphaKeys.Length - 1); }
            set { SetKeyColor(m_ColorGradient.m_ColorKeys.Length - 1, m_ColorGradient.m_AlphaKeys.Length - 1, value); }
        }

        private Color KeyColor(int colorKey, int alphaKey)
        {
            Color c = m_ColorGradient.m_ColorKeys[colorKey].color;
            c.a = m_ColorGradient.m_AlphaKeys[alphaKey].alpha;
            return c;
        }

        private void SetKeyColor(int colorKey, int alphaKey, Color c)
        {
            m_ColorGradient.m_ColorKeys[colorKey].color = new Color(c.r, c.g, c.b);
            m_ColorGradient.m_AlphaKeys[alphaKey].alpha = c.a;
        }

        // Out of range is an error, logged and ignored, as in Unity.
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return m_Positions[index];
        }

        // Sets as many as positionCount allows; the count does not change.
        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, m_Positions, Mathf.Min(positions.Length, m_Positions.Length));
        }
    }
}
