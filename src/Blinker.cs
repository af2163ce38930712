/*
 * Pulses a renderer's emission colour in time with BPMManager's beat. Start caches the material's
 * base emission colour and registers PulseEmission as a beat callback. Each beat may start a
 * coroutine that ramps the emission scale from min up to max and then back down. The beatOffset
 * setting decides whether the pulse starts on the beat, half a beat later, or only on
 * even-numbered beats.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class Blinker : MonoBehaviour
{
    enum eBeat
    {
        ON,
        OFF,
        HALF,
    };

    private Renderer m_Renderer;
    Color emissionIntensity;
    float emissionScale = 1.0f;
    float angularSpeed, bpm;
    [SerializeField] float min;
    [SerializeField] eBeat beatOffset;
    [SerializeField] float max = 1.0f;
    [Range(0,1)]
    [SerializeField] float pulsePeriod = 0.5f;

    void Start()
    {
        m_Renderer = GetComponent<Renderer>();
        emissionIntensity = m_Renderer.material.GetColor("_EmissionColor");
        bpm = BPMManager.Instance.BPM;

        BPMManager.Instance.RegisterOnBeatEvent(PulseEmission);
    }

    IEnumerator LerpFloat(float oldScale, float newScale )
    {
        float t = 0.0f;
        // Each ramp lasts half of pulsePeriod's share of a beat, so a full up-and-down pulse spans
        // pulsePeriod beats; at 0.5 seconds per beat with pulsePeriod 0.5, each ramp takes 0.125
        // s.
        float pulseDuration = pulsePeriod * BPMManager.Instance.SecondsPerBeat * 0.5f;

        while( t < pulseDuration)
        {
            t += Time.deltaTime;
            emissionScale = Mathf.Lerp(oldScale, newScale, t / pulseDuration);
            // Both dynamic global illumination and the material itself get the scaled colour.
            DynamicGI.SetEmissive(m_Renderer, emissionIntensity * emissionScale );
            m_Renderer.material.SetColor("_EmissionColor", emissionIntensity * emissionScale);
            yield return null;
        }
    }

    IEnumerator PulseCR( float delay = 0.0f )
    {
        if(delay != 0.0f)
        { 
            yield return new WaitForSeconds( delay );
        }
        // Yielding on each nested coroutine makes the fall start only after the rise has finished.
        yield return StartCoroutine( LerpFloat( min, max ) );
        yield return StartCoroutine( LerpFloat( max, min ) );
    }

    public void PulseEmission( )
    {
        switch(beatOffset)
        {
            case eBeat.ON:
            StartCoroutine(PulseCR());
            break;

            case eBeat.OFF:
            // OFF delays the pulse by half a beat so it lands between beats.
            StartCoroutine(PulseCR(BPMManager.Instance.SecondsPerBeat * 0.5f));
            break;

            case eBeat.HALF:
            // HALF pulses only when the beat count is even, which is every other beat.
            if(BPMManager.Instance.CurrentBeat%2 == 0)
            {
                StartCoroutine(PulseCR());
            }
            break;
        }
    }

    private void Update()
    {
        angularSpeed = (bpm/60) * 6;
    }
}
