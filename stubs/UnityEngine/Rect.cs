// Stand-in for Unity's Rect (Unity itself cannot be had here): a 2D rectangle by its corner and size.
namespace UnityEngine
{
    [System.Serializable]
    public struct Rect
    {
        [SerializeField]
        private float m_X;
        [SerializeField]
        private float m_Y;
        [SerializeField]
        private float m_Width;
        [SerializeField]
        private float m_Height;

        public float width
        {
            get { return m_Width; }
        }

        public Vector2 position
        {
            get { return new Vector2(m_X, m_Y); }
            set
            {
                m_X = value.x;
                m_Y = value.y;
            }
        }

        // Setting the size keeps the corner at position.
        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
            set
            {
                m_Width = value.x;
                m_Height = value.y;
            }
        }

        // Setting the center keeps the size.
        public Vector2 center
        {
            get { return new Vector2(m_X + m_Width / 2f, m_Y + m_Height / 2f); }
            set
            {
                m_X = value.x - m_Width / 2f;
                m_Y = value.y - m_Height / 2f;
            }
        }

        public Vector2 max
        {
            get { return new Vector2(m_X + m_Width, m_Y + m_Height); }
        }
    }
}
