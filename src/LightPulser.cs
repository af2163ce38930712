/*
 * Briefly boosts a Light and lets it ease back. Every frame Update moves intensity and colour
 * toward the stored originals. Once a requested pulse's delay has counted down, Update multiplies
 * both by the scale in a single frame.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightPulser : MonoBehaviour {

    Light m_Light;
    [SerializeField]
    Color m_OriginalColor;
    [SerializeField]
    float m_OriginalIntensity = 4.0f;

    float m_Timer;
    bool m_Pulsing;

    [SerializeField]
    float m_Speed = 2.0f;
    [SerializeField]
    float m_Scale = 2.0f;
    [SerializeField]
    float m_Delay = 0.5f;

    void Awake()
    {
        m_Light = GetComponent<Light>();
    }

	public void Pulse(float scale, float speed, float delay = 0.0f) {
        // A pulse still waiting on its delay is not replaced, and later requests are dropped until
        // it fires.
        if (m_Pulsing) {
            return;
        }
        m_Speed = speed;
        m_Scale = scale;
        m_Delay = delay;
        m_Timer = m_Delay;
        m_Pulsing = true;
	}
    public void Pulse() {
        Pulse(m_Scale, m_Speed, m_Delay);
    }
    void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {

        // A factor of speed times deltaTime gives an exponential decay. With speed 2 at 60 fps,
        // each frame closes about 3.3% of the remaining gap.
        m_Light.intensity = Mathf.Lerp(m_Light.intensity, m_OriginalIntensity, m_Speed * Time.deltaTime);
        m_Light.color = Color.Lerp(m_Light.color, m_OriginalColor, m_Speed * Time.deltaTime);

        if (m_Pulsing && m_Timer <= 0.0f)
        {
            m_Light.intensity *= m_Scale;
            m_Light.color *= m_Scale;
            m_Timer = m_Delay;
            m_Pulsing = false;
        }

        // The timer keeps falling while idle and goes negative, so Pulse must reset it to the
        // delay before the next countdown.
        m_Timer -= Time.deltaTime;
	}
}
