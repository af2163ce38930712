/*
 * Makes a renderer's emission pulse in time with a bpm value. Start stores the material's initial
 * emission colour. Each frame Update scales that colour by a cosine wave mapped into [min, max],
 * then writes the result to the material and to the realtime GI emissive.
 */
using UnityEngine;

public class ShaderEmmisionMod : MonoBehaviour {

    private enum eBeat
    {
        ON,
        OFF,
        HALF,
    }

    private Renderer m_Renderer;
    private Color emissionIntensity;
    private float angularSpeed;

    [SerializeField]
    private float bpm = 120.0f;
    [SerializeField]
    private float min = 0.0f;
    [SerializeField]
    private float max = 1.0f;
    [SerializeField]
    private eBeat beatOffset = eBeat.ON;

    // Use this for initialization
    void Start () {
        m_Renderer = GetComponent<Renderer>();
        emissionIntensity = m_Renderer.material.GetColor("_EmissionColor");
    }
	
	// Update is called once per frame
	void Update () {
        // This is bpm/60 times 6 radians per second. At 120 bpm that gives 12 rad/s, a wave period
        // of about 0.52 s.
        angularSpeed = (bpm / 60.0f) * 6.0f;

        float emissionOffset = 1.0f;

        switch (beatOffset)
        {
            case eBeat.ON:
                // The cosine is shifted from [-1,1] to [0,1] and then mapped onto [min,max]. With
                // the defaults, time 0 gives 1, which is full emission.
                emissionOffset = ((Mathf.Cos(Time.time * angularSpeed) + 1.0f) / 2.0f) * (max - min) + min;
                break;
            case eBeat.OFF:
                // A phase of 3 rad is close to half a cycle, so this setting runs nearly opposite
                // ON, while the 1.5 rad below is close to a quarter cycle.
                emissionOffset = ((Mathf.Cos(Time.time * angularSpeed + 3.0f) + 1.0f) / 2.0f) * (max - min) + min;
                break;
            case eBeat.HALF:
                emissionOffset = ((Mathf.Cos(Time.time * angularSpeed + 1.5f) + 1.0f) / 2.0f) * (max - min) + min;
                break;
        }

        DynamicGI.SetEmissive(m_Renderer, emissionIntensity * emissionOffset);
        m_Renderer.material.SetColor("_EmissionColor", emissionIntensity * emissionOffset);	
	}
}
