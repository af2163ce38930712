/*
 * Turns a MotionGraphDefinition's points into a line path whose look is driven by state. Start
 * pushes each point 0.1 units away from the origin and builds a normalised cumulative-distance
 * table. The public On* methods, also bound to keys in KeyPress, switch the state and start
 * coroutines: SpawnCR reveals the line point by point behind the firefly particles, hovering walks
 * the streak particles along the path and lights a gradient up to ActivatedIndex, activation
 * blends the line toward the primary and secondary colours, and DeathCR removes points from the
 * front before the object deactivates. Start must run before any On* call, because points and
 * DistanceArray are created there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(LineRenderer))]
public class StreakNode : MonoBehaviour {

    [SerializeField]
    public MotionGraphDefinition mgd;
    [SerializeField]
    Color PrimaryColor;
    [SerializeField]
    Color SecondaryColor;
    [SerializeField]
    Color StreakColor;

    float TotalDistance;
    /// <summary>
    /// Path length up to each point, divided by TotalDistance, so entries run from 0 at the first
    /// point to 1 at the last; they serve as gradient key times.
    /// </summary>
    float[] DistanceArray;
    Vector3[] points;
    LineRenderer lineRenderer;
    GameObject Streak;
    GameObject Firefly;
    GameObject WindZone;
    ParticleSystem StreakPS;
    ParticleSystem FireflyPS;

    Coroutine m_SpawnCR;
    Coroutine m_ActivatedCR;
    Coroutine m_DeathCR;
    Vector2 uvAnimationRate = new Vector2(-0.25f, 0.0f);
    Vector2 uvOffset = Vector2.zero;
    string textureName = "_MainTex";


    /// <summary>
    /// Point up to which the hover gradient is lit and the streak walk runs; Update clamps it to
    /// points.Length - 2 when it is too large, and OnNotHover resets it to 0.
    /// </summary>
    public int ActivatedIndex;
    /// <summary>
    /// Order matters: Update's state &gt; IDLE test picks every later state for texture scrolling.
    /// </summary>
    enum STATE
    {
        IDLE,
        SPAWN,
        HOVER,
        ACTIVATED,
        DED,
        ALL
    }
    STATE state;

    /// <summary>
    /// Current point of the streak emitter, shared by Update's hover walk and DeathCR.
    /// </summary>
    public int index;
    float timer;
    /// <summary>
    /// Sets both the hover walk interval (2.5 × 0.01 = 0.025 s per point) and the slow blend rate
    /// in ActivatedCR.
    /// </summary>
    const float TIMESTEP = 0.01f;

    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = 0;
        // Only direct children with these exact names are matched; a missing child leaves its
        // field null and later uses of it fail.
        foreach(Transform t in transform)
        {
            if(t.name == "StreakEfx")
            {
                Streak = t.gameObject;
                StreakPS = Streak.GetComponent<ParticleSystem>();
            }
            if (t.name == "Fireflies")
            {
                Firefly = t.gameObject;
                FireflyPS = Firefly.GetComponent<ParticleSystem>();
            }
            if (t.name =="WindZone")
            {
                WindZone = t.gameObject;
                WindZone.gameObject.SetActive(false);
            }
        }

        return;
    }
    // Use this for initialization
    void Start () {
        index = 0;
        timer = 0.0f;
        state = STATE.IDLE;
        List<Vector3> v_trans = new List<Vector3>();

        foreach(MotionGraphDefinition.MotionPoint p in mgd.points)
        {
            // A point at (2,0,0) becomes (2.1,0,0); a point at the origin has a zero normal and
            // stays where it is.
            Vector3 normal = p.point - Vector3.zero;
            normal.Normalize();
            Vector3 normalized_point = p.point + 0.1f * normal;
            v_trans.Add(normalized_point);
        }

        points = v_trans.ToArray();

        DistanceArray = new float[points.Length];
        float localdist = 0.0f;
        // Needs at least one point. Each entry is the path length up to its point.
        DistanceArray[0] = 0.0f;
        // For points (0,0,0), (3,0,0), (3,4,0) this gives 0, 3, 7 with TotalDistance 7, and the
        // next loop turns that into 0, 3/7, 1.
        for (int i = 1; i < points.Length; i++)
        {
            Vector3 distance = points[i] - points[i-1];
            float distlen = distance.magnitude;
            localdist += distlen; 
            TotalDistance += distlen;
            DistanceArray[i] = localdist;
        }


        // Normalises to 0..1 of TotalDistance.
        for (int i = 1; i < DistanceArray.Length; i++)
        {
            // Entry 0 is already 0 and is skipped; if every point coincides, TotalDistance is 0
            // and each entry becomes NaN.
            DistanceArray[i] = DistanceArray[i] / TotalDistance;
        }



        StreakPS.transform.position = points[0];
        FireflyPS.transform.position = points[0];

        // Fireflies start still and silent until SpawnCR turns their emission on.
        var main = FireflyPS.main;
        main.startSpeed = 0.0f;
        var emission = FireflyPS.emission;
        emission.enabled = false;

        WindZone.transform.position = points[0];
        
    }


    // Update is called once per frame
    void Update()
    {

        var emission = StreakPS.emission;
        //Continuously move the streak items along the Streak
        if (index == 0)
        {
            emission.enabled = true;
        }
        timer += Time.deltaTime;
        // While hovering, the emitter moves one point every 0.025 s and wraps to 0 with emission
        // off at the second-to-last point or at ActivatedIndex, whichever comes first; with
        // ActivatedIndex 5 it visits points 1 to 4 and then returns to 0.
        if (timer > 2.5f * TIMESTEP && state == STATE.HOVER)
        {
            index += 1;
            if (index == points.Length-1 || index >= ActivatedIndex)
            {
                emission.enabled = false;
                index = 0;
            }
            StreakPS.transform.position = points[index];

            timer = 0;
        }

        //make the streak fade
        if (state == STATE.HOVER)
        {
            if (ActivatedIndex >= points.Length)
            {
                ActivatedIndex = points.Length - 2;
            }
            

            float fader_active = DistanceArray[ActivatedIndex];
            // k is the point after ActivatedIndex, pulled back to Length - 2 at the end so it
            // stays in range; the gradient is fully opaque up to fader_active and falls to dim
            // grey at 0.1 alpha by fader_next.
            int k = ActivatedIndex + 1;
            if(k >= DistanceArray.Length)
            {
                k = DistanceArray.Length - 2;
            }
            float fader_next = DistanceArray[k];

            Gradient gradient = new Gradient();

            gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(new Color(255, 255, 255, 0.1f), 0.0f), new GradientColorKey(new Color(255, 255, 255, 1.0f), fader_active),
                                     new GradientColorKey(new Color(22 / 255f, 22 / 255f, 22 / 255f, 0.1f), fader_next), new GradientColorKey(new Color(22 / 255f, 22 / 255f, 22 / 255f, 0.1f), 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, fader_active),
                                     new GradientAlphaKey(0.1f, fader_next), new GradientAlphaKey(0.1f, 1.0f) }
            );
            lineRenderer.colorGradient = gradient;
        }

        if (state > STATE.IDLE)
        {
            // Scrolls at half of uvAnimationRate, i.e. -0.125 U per second; reading .material
            // gives this renderer its own material instance.
            uvOffset += (uvAnimationRate * Time.deltaTime) / 2.0f;


            lineRenderer.material.SetTextureOffset(textureName, uvOffset);
        }

        KeyPress();

    }

    /// <summary>
    /// Stops any earlier SpawnCR before starting a new one, so two reveals never draw into the line
    /// at once.
    /// </summary>
    public void OnSpawn()
    {
        lineRenderer.endColor = new Color(22 / 255f, 22 / 255f, 22 / 255f, 0.1f);
        lineRenderer.startColor = new Color(22 / 255f, 22 / 255f, 22 / 255f, 0.1f);
        state = STATE.SPAWN;
        WindZone.SetActive(true);

        if (m_SpawnCR != null)
        {
            StopCoroutine(m_SpawnCR);
        }

        m_SpawnCR = StartCoroutine(SpawnCR());
    }

    IEnumerator SpawnCR()
    {
        var ffpsemit = FireflyPS.emission;
        var ffpsgravity = FireflyPS.main;
        ffpsgravity.gravityModifier = 0.0f;

        float stimer = 0.0f;
        // This local index shadows the field, so the hover walk position is not affected.
        int index = 0;
        // Sampled once, so the waits count frames of this first delta rather than real time; the
        // first wait is 2.0 / timestep frames, e.g. 120 at 1/60 s.
        float timestep = Time.deltaTime;
        while (stimer < 2.0f)
        {
            stimer += timestep;
            yield return null;
        }
        WindZone.SetActive(false);
        ffpsemit.enabled = true;
        stimer = 0.0f;
        // Each point takes two frames, because stimer gains half a step per frame until it reaches
        // timestep; then the fireflies jump to the newest point and the line grows by one.
        while (lineRenderer.positionCount < points.Length)
        {
            if (stimer < timestep)
            {
                stimer += timestep * 0.5f;
                yield return null;
            }
            else
            {
                FireflyPS.transform.position = points[index];
                ++index;
                Vector3[] coolarray = new Vector3[index];

                for (int i = 0; i < index; i++)
                {
                    coolarray[i] = points[i];
                }

                lineRenderer.positionCount = index;
                lineRenderer.SetPositions(coolarray);
                stimer = 0.0f;
            }
        }
        // The optional StreakNoteScript is flagged only after the whole line has been drawn.
        if (GetComponent<StreakNoteScript>())
            GetComponent<StreakNoteScript>().spawned = true;
        // stimer is 0 here, so the fireflies keep emitting for 0.5 / timestep more frames, e.g. 30
        // at 1/60 s.
        while (stimer < 0.5f)
        {
            stimer += timestep;
            yield return null;
        }
        ffpsemit.enabled = false;
        yield break;
    }

    public void OnHover()
    {
        Debug.Log("hover");
        state = STATE.HOVER;
        Streak.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops the colour blend, hides the streak unless it is dying, and drops back to SPAWN with a
    /// flat dim gradient; resetting ActivatedIndex makes the next hover light from the start.
    /// </summary>
    public void OnNotHover()
    {
        Debug.Log("not hover");
        if (m_ActivatedCR != null)
        {
            StopCoroutine(m_ActivatedCR);
        }
        if (state != STATE.DED)
        {
            Streak.gameObject.SetActive(false);
        }
        state = STATE.SPAWN;

        Gradient gradient = new Gradient();

        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(new Color(22 / 255f, 22 / 255f, 22 / 255f, 0.1f), 0.1f), new GradientColorKey(new Color(22 / 255f, 22 / 255f, 22 / 255f, 0.1f), 0.1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0.1f, 0.0f),new GradientAlphaKey(0.10f, 1.0f) }
            );
        lineRenderer.colorGradient = gradient;
        
        ActivatedIndex = 0;
    }

    public void OnActivate()
    {
        Debug.Log("activated");
        state = STATE.ACTIVATED;

        var emit = StreakPS.noise;

        emit.strength = 0.05f;
        emit.frequency = 10.0f;

        if (m_ActivatedCR != null)
        {
            StopCoroutine(m_ActivatedCR);
        }

        m_ActivatedCR = StartCoroutine(ActivatedCR());
        //hover to activated color
    }

    IEnumerator ActivatedCR()
    {
        var emit = StreakPS.emission;
        emit.enabled = false;
        float t = 0.0f;
        // t rises by deltaTime × 0.01 per frame, so the loop lasts about 100 seconds. Each lerp
        // starts from the colour already reached, so most of the change happens early.
        while (t < 1.0f)
        {
            lineRenderer.startColor = Color.Lerp(lineRenderer.startColor, SecondaryColor, t);
            lineRenderer.endColor = Color.Lerp(lineRenderer.endColor, PrimaryColor, t);
            t += Time.deltaTime * TIMESTEP;
            Gradient gradient = new Gradient();

            gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(lineRenderer.startColor, 0.0f), new GradientColorKey(lineRenderer.endColor, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f),new GradientAlphaKey(1.0f, 1.0f) }
            );
            lineRenderer.colorGradient = gradient;
            yield return null;
        }
    }

    /// <summary>
    /// Resets the shared index to 0 and sets fully opaque particle colours, then restarts DeathCR,
    /// which consumes the line from its first point.
    /// </summary>
    public void OnDeath()
    {
        Debug.Log("ded");
        state = STATE.DED;
        StreakPS.transform.position = points[0];

        var noise = StreakPS.noise;
        noise.strength = 0.04f;
        noise.frequency = 4.0f;
        index = 0;
        var main = StreakPS.main;
        main.startColor = new Color(SecondaryColor.r, SecondaryColor.g, SecondaryColor.b);

        var emission = StreakPS.emission;
        emission.rateOverDistance = 10.0f;
        emission.rateOverTime = 10.0f;
        emission.enabled = true;
        Streak.gameObject.SetActive(true);

        if (m_DeathCR != null)
        {
            StopCoroutine(m_DeathCR);
        }

        m_DeathCR = StartCoroutine(DeathCR());
        //activated to purple death
    }

    IEnumerator DeathCR()
    {

        var emit = StreakPS.emission;


        float dtimer = 0.0f;
        float timestep = Time.deltaTime;

        // Each step drops the front point, so at index i the line holds points i through Length -
        // 1, e.g. 10 points at index 3 leave 7; steps are about five frames apart, and the loop
        // ends with one position left.
        while( index < points.Length-1)
        {
            if (dtimer < timestep)
            {
                dtimer += timestep * 0.2f;
                yield return null;
            }
            else
            {
                ++index;
                StreakPS.transform.position = points[index];
                int size = points.Length - index;

                Vector3[] coolarray = new Vector3[size];
               for (int i = index; i < points.Length; i++)
               {
                    coolarray[i-index] = points[i];
               }

                lineRenderer.positionCount = size;
                lineRenderer.SetPositions(coolarray);

                dtimer = 0.0f;
        
            }


        }

        var smain = StreakPS.main;
        var color = smain.startColor.color;

        emit.enabled = false;
        float deltaalpha = timestep * 0.2f;

        // Fades only the start alpha of new particles by 0.2 of the first frame's delta per frame:
        // about 300 frames from alpha 1 at 1/60 s. After that the whole object is deactivated.
        while (color.a > 0.0f)
        {
            color.a = Mathf.Max(color.a - deltaalpha, 0.0f);

            smain.startColor = color;
            yield return null;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the first pressed key in the order A, S, D, F, H acts in a given frame.
    /// </summary>
    void KeyPress()
    {
        if (Input.GetKeyDown(KeyCode.A))      OnSpawn();
        else if (Input.GetKeyDown(KeyCode.S)) OnHover();
        else if (Input.GetKeyDown(KeyCode.D)) OnNotHover();
        else if (Input.GetKeyDown(KeyCode.F)) OnActivate();
        else if (Input.GetKeyDown(KeyCode.H)) OnDeath();
    }

    /// <summary>
    /// Returns early when the streak child is missing; it fetches the LineRenderer itself instead
    /// of relying on Awake having run.
    /// </summary>
    void AssignColor()
    {
        if (Streak == null)
            return;
        var main = StreakPS.main;
        main.startColor = StreakColor;

        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.endColor = PrimaryColor;
        lineRenderer.startColor = SecondaryColor;


        return;
    }

    /// <summary>
    /// Runs in the editor when inspector values change and repeats Awake's child lookup, so the
    /// references exist outside play mode as well.
    /// </summary>
    void OnValidate()
    {
       foreach (Transform t in transform)
        {
            if (t.name == "StreakEfx")
            {
                Streak = t.gameObject;
                StreakPS = Streak.GetComponent<ParticleSystem>();
            }
            if (t.name == "Fireflies")
            {
                Firefly = t.gameObject;
                FireflyPS = Firefly.GetComponent<ParticleSystem>();
            }
            if (t.name == "WindZone")
            {
                WindZone = t.gameObject;
                WindZone.gameObject.SetActive(false);
            }
        }
    }

   public void SetPrimaryColor(Color c)
    {
        PrimaryColor = c;
        lineRenderer.endColor = c;
    }
    public void SetSecondaryColor(Color c)
    {
        SecondaryColor = c;
        lineRenderer.startColor = c;
    }
    /// <summary>
    /// Has no effect in IDLE, SPAWN and DED, so only HOVER, ACTIVATED and ALL accept a new particle
    /// colour.
    /// </summary>
    public void SetStreakColor(Color c)
    {
        if (state == STATE.IDLE || state == STATE.SPAWN || state == STATE.DED)
            return;
        StreakColor = c;

        var main = StreakPS.main;
        main.startColor = c;
    }
}
