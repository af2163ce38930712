// Stand-in for Unity's ParticleSystem (Unity itself cannot be had here): no particles, only the
// settings the scripts change. Its modules are views that read and write through to their system.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField]
        private MinMaxGradient m_StartColor = Color.white;
        [SerializeField]
        private MinMaxCurve m_StartSpeed = 5f;
        [SerializeField]
        private MinMaxCurve m_GravityModifier = 0f;
        [SerializeField]
        private bool m_EmissionEnabled = true;
        [SerializeField]
        private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField]
        private MinMaxCurve m_RateOverDistance = 0f;
        [SerializeField]
        private MinMaxCurve m_NoiseStrength = 1f;
        [SerializeField]
        private float m_NoiseFrequency = 0.5f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public NoiseModule noise
        {
            get { return new NoiseModule(this); }
        }

        // A value that may vary over a particle's life; only constants are used.
        [System.Serializable]
        public struct MinMaxCurve
        {
            [SerializeField]
            private float m_Constant;

            public MinMaxCurve(float constant)
            {
                m_Constant = constant;
            }

            /// <summary>
            /// Read-only here, while Unity's MinMaxCurve.constant can also be set; in this stub a
            /// constant is given only through the constructor or the conversion from float.
            /// </summary>
            public float constant
            {
                get { return m_Constant; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // A colour that may vary; only a single colour is used.
        [System.Serializable]
        public struct MinMaxGradient
        {
            [SerializeField]
            private Color m_Color;

            public MinMaxGradient(Color color)
            {
                m_Color = color;
            }

            /// <summary>
            /// Read-only here, while Unity's MinMaxGradient.color can also be set; in this stub a
            /// colour is given only through the constructor or the conversion from Color.
            /// </summary>
            public Color color
            {
                get { return m_Color; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return m_System.m_StartSpeed; }
                set { m_System.m_StartSpeed = value; }
            }

            // For a constant, the multiplier is the constant itself.
            public float startSpeedMultiplier
            {
                get { return m_System.m_StartSpeed.constant; }
                set { m_System.m_StartSpeed = value; }
            }

            public MinMaxCurve gravityModifier
            {
                get { return m_System.m_GravityModifier; }
                set { m_System.m_GravityModifier = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_System.m_RateOverTime; }
                set { m_System.m_RateOverTime = value; }
            }

            // For a constant, the multiplier is the constant itself.
            public float rateOverTimeMultiplier
            {
                get { return m_System.m_RateOverTime.constant; }
                set { m_System.m_RateOverTime = value; }
            }

            public MinMaxCurve rateOverDistance
            {
                get { return m_System.m_RateOverDistance; }
                set { m_System.m_RateOverDistance = value; }
            }
        }

        public struct NoiseModule
        {
            private readonly ParticleSystem m_System;

            internal NoiseModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxCurve strength
            {
                get { return m_System.m_NoiseStrength; }
                set { m_System.m_NoiseStrength = value; }
            }

            public float frequency
            {
                get { return m_System.m_NoiseFrequency; }
                set { m_System.m_NoiseFrequency = value; }
            }
        }
    }
}
