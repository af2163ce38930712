// Stand-in for Unity's Light, WindZone, TextMesh and colliders (Unity itself cannot be had here):
// state only; no lighting, wind, text drawing or physics.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField]
        private float m_Intensity = 1f;
        [SerializeField]
        private Color m_Color = Color.white;

        public float intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class WindZone : Component
    {
        [SerializeField]
        private float m_WindMain = 1f;
        [SerializeField]
        private float m_Radius = 20f;

        public float windMain
        {
            get { return m_WindMain; }
            set { m_WindMain = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }
    }

    public class TextMesh : Component
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    // The host sends trigger messages with colliders; nothing is simulated.
    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class SphereCollider : Collider
    {
    }
}
