// Stand-in for Unity's Material, Texture2D and Mesh assets (Unity itself cannot be had here): no
// GPU, only the state a renderer would draw from, kept to be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [System.Serializable]
        private struct ColorProperty
        {
            public string name;
            public Color value;
        }

        [System.Serializable]
        private struct OffsetProperty
        {
            public string name;
            public Vector2 value;
        }

        [SerializeField]
        private List<ColorProperty> m_Colors = new List<ColorProperty>();
        [SerializeField]
        private List<OffsetProperty> m_Offsets = new List<OffsetProperty>();

        // A fresh material, as an asset file would give (Unity makes one from a Shader, which the
        // scripts never use).
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Colors.AddRange(source.m_Colors);
            m_Offsets.AddRange(source.m_Offsets);
        }

        // The main colour, the "_Color" property.
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // An unset property reads as clear black.
        public Color GetColor(string name)
        {
            int i = m_Colors.FindIndex(p => p.name == name);
            return i < 0 ? default : m_Colors[i].value;
        }

        public void SetColor(string name, Color value)
        {
            m_Colors.RemoveAll(p => p.name == name);
            m_Colors.Add(new ColorProperty { name = name, value = value });
        }

        public Vector2 GetTextureOffset(string name)
        {
            int i = m_Offsets.FindIndex(p => p.name == name);
            return i < 0 ? Vector2.zero : m_Offsets[i].value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_Offsets.RemoveAll(p => p.name == name);
            m_Offsets.Add(new OffsetProperty { name = name, value = value });
        }
    }

    public class Texture2D : Object
    {
        [SerializeField]
        private int m_Width;
        [SerializeField]
        private int m_Height;
        [SerializeField]
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        // Row by row from the bottom left, a copy.
        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
            {
                Debug.LogError("Texture rectangle is out of bounds");
                return;
            }
            if (colors.Length < blockWidth * blockHeight)
            {
                Debug.LogError("SetPixels called with invalid number of pixels in the array");
                return;
            }
            for (int j = 0; j < blockHeight; j++)
            {
                System.Array.Copy(colors, j * blockWidth, m_Pixels, (y + j) * m_Width + x, blockWidth);
            }
        }

        // Would upload the pixels to the GPU; there is none, so the pixels above are all there is.
        public void Apply()
        {
        }
    }

    public class Mesh : Object
    {
        [SerializeField]
        private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField]
        private Vector3[] m_Normals = new Vector3[0];

        // Both arrays are copies, both ways.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = (Vector3[])value.Clone(); }
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        // The bounds only serve rendering and culling, which are not rebuilt.
        public void RecalculateBounds()
        {
        }

        internal Mesh Copy()
        {
            return new Mesh { name = name + " Instance", m_Vertices = m_Vertices, m_Normals = m_Normals };
        }
    }
}
