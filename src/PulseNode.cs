/*
 * Animates a particle node through spawn, hover, activation and death. Awake finds the children
 * named core, fireflies and WindZone, hiding the fireflies and the wind. OnSpawn, OnHover,
 * OnNotHover, OnActivate and OnDeath set the state and change particle colours, wind and
 * visibility, some of them through coroutines. While the node is ACTIVATED, each BPMManager beat
 * scales the core up to EndSize and back down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;



public class PulseNode : MonoBehaviour
{
    /// <summary>
    /// Declaration order matters, because SetCoreColor treats HOVER and every later state as
    /// showing its colour.
    /// </summary>
    enum STATE
    {
        IDLE,
        SPAWN,
        HOVER,
        ACTIVATED,
        DED,
        ALL
    };

    [SerializeField] Color CoreColor;
    [SerializeField] Color FireFlyColor;
    [SerializeField] float StartSize = 0.1f;
    [SerializeField] float EndSize = 0.3f;
    float PulseSpeed;

    
    GameObject Core;
    GameObject WindZone;
    GameObject Firefly;

    private ParticleSystem CorePS;
    private ParticleSystem FireflyPS;

    Coroutine m_PulseCenterCR;
    Coroutine m_DeathCR;
    Coroutine m_SpawnCR;
    STATE state;

    void Awake()
    {
        foreach ( Transform child in transform )
        {
            if( child.name == "core")
            {
                Core = child.gameObject;
                CorePS = Core.GetComponent<ParticleSystem>( );
                ParticleSystem.MainModule cmain = CorePS.main;
                // The core starts as near-transparent black.
                Color newcol = new Color( 0, 0, 0, .1f );
                cmain.startColor = newcol;


            }
            else if( child.name == "fireflies" )
            {
                Firefly = child.gameObject;
                Firefly.gameObject.SetActive( false );
                FireflyPS = Firefly.GetComponent<ParticleSystem>( );

            }
            else if( child.name == "WindZone" )
            {
                WindZone = child.gameObject;
                WindZone.gameObject.SetActive( false );


            }
        }
    }

    public void OnSpawn( )
    {
        state = STATE.SPAWN;
        // Spawn blows the particles with strong wind; two seconds later SpawnCR restores softer
        // wind settings, disables the wind zone and gives the core its idle colour.
        WindZone.gameObject.SetActive( true );
        WindZone wind = WindZone.GetComponent<WindZone>( );
        wind.windMain = 10f;
        wind.radius = 3f;

        // A running spawn coroutine is stopped first, so a repeated spawn restarts the two-second
        // timer.
        if( m_SpawnCR != null )
        { 
            StopCoroutine( m_SpawnCR );
        }
        m_SpawnCR = StartCoroutine( SpawnCR( ) );
        
       
    }


    IEnumerator SpawnCR( )
    {
        float timer = 0.0f;
        while(timer < 2.0f )
        {
            timer += Time.deltaTime;
            yield return null;
        }

        WindZone windcomp = WindZone.GetComponent<WindZone>( );
        windcomp.windMain = 1f;
        windcomp.radius = .4f;
        WindZone.gameObject.SetActive( false );

        ParticleSystem.MainModule cmain = CorePS.main;
        Color newcol = new Color( 22, 22, 22, .1f );
        cmain.startColor = newcol;
        Core.gameObject.SetActive( true );

    }

    public void OnNotHover( )
    {

        // Leaving hover returns to the SPAWN state and to the idle core colour set after spawning.
        state = STATE.SPAWN;
        ParticleSystem.MainModule cmain = CorePS.main;
        Color newcol = new Color( 22, 22, 22, .1f );
        cmain.startColor = newcol;

    }

    public void OnHover( )
    {
        state = STATE.HOVER;        

        ParticleSystem.MainModule cmain = CorePS.main;
        Color newcol = CoreColor;
        // Hover shows CoreColor at alpha 0.2; activation raises it to full alpha.
        newcol.a = .2f;
        cmain.startColor = newcol;

    }

    public void OnActivate( )
    {
        state = STATE.ACTIVATED;

        ParticleSystem.MainModule cmain = CorePS.main;
        ParticleSystem.MainModule fmain = FireflyPS.main;

        Color newcol = CoreColor; newcol.a = 1f;
        cmain.startColor = newcol;
        newcol = FireFlyColor; newcol.a = 1f;
        fmain.startColor = newcol;

        Core.gameObject.SetActive( true );
        Firefly.gameObject.SetActive( true );
        WindZone.gameObject.SetActive( true );

        
    }

    public void OnDeath( )
    {
        state = STATE.DED;
        WindZone.gameObject.SetActive( false );
       
        // A repeated death restarts the fade from the current colours.
        if( m_DeathCR != null )
        {
            StopCoroutine( m_DeathCR );
        }
        m_DeathCR = StartCoroutine( DeathCR( ) );
    }

    IEnumerator DeathCR( )
    { 
        ParticleSystem.EmissionModule fire = FireflyPS.emission;
        ParticleSystem.MainModule cmain = CorePS.main;
        ParticleSystem.MainModule fmain = FireflyPS.main;
        // Turning off emission stops new fireflies while existing ones fade.
        fire.enabled = false;

        Color cnewcol = cmain.startColor.color;
        Color fnewcol = fmain.startColor.color;
        float timer = 0.0f;
        // The step is half of the deltaTime at the coroutine's start and is reused each frame, so
        // from alpha 1 at 60 fps the fade takes about 120 frames; the loop ends when the core
        // alpha reaches 0.
        float dt = Time.deltaTime / 2.0f;
        while( cnewcol.a > 0 )
        {
            cnewcol.a = Mathf.Max( cnewcol.a - dt, 0 );
            cmain.startColor = cnewcol;

            fnewcol.a = Mathf.Max( fnewcol.a - dt, 0 );
            fmain.startColor = fnewcol;
            yield return null;
        }


        // A three-second wait follows before both particle objects are deactivated.
        while( timer < 3.0f )
        {
            timer += Time.deltaTime;
            yield return null;
        }

        Firefly.gameObject.SetActive( false );
        Core.gameObject.SetActive( false );

    }

    void Start()
    {
        // Without a BPMManager no beat callback is registered and PulseSpeed stays 0, so no beat
        // pulses happen.
        if ( BPMManager.Instance != null  )
        { 
            BPMManager.Instance.RegisterOnBeatEvent( OnBeat );
            PulseSpeed = BPMManager.Instance.SecondsPerBeat / 2;
          
        }
        state = STATE.IDLE;
        
    }
	
	// Update is called once per frame
	void Update ()
    {

    }

    /// <summary>
    /// Re-finds the core and firefly children and their particle systems whenever inspector values
    /// change, without touching colours.
    /// </summary>
    void OnValidate()
    {
        foreach (Transform child in transform)
        {

            if (child.name == "core")
            {
                Core = child.gameObject;
                CorePS = Core.GetComponent<ParticleSystem>();
            }
            else if (child.name == "fireflies")
            {
                Firefly = child.gameObject;
                FireflyPS = Firefly.GetComponent<ParticleSystem>();
            }

        }
    }

    void AssignColor()
    {
        if( Core == null || Firefly == null)
        {
            return;
        }


        ParticleSystem.MainModule cmain = CorePS.main;
        ParticleSystem.MainModule fmain = FireflyPS.main;

        cmain.startColor = CoreColor;
        fmain.startColor = FireFlyColor;

    }

    void OnBeat()
    {
        if(state == STATE.ACTIVATED )
        { 
            PulseCenter();
        }
    }

    public void PulseCenter()
    {
        // Restarting mid-pulse snaps the core back to StartSize first, so each beat pulses from
        // the base size.
        if( m_PulseCenterCR == null )
            m_PulseCenterCR = StartCoroutine( PulseCR( Core.transform, StartSize ) );
        else
        {
            StopCoroutine( m_PulseCenterCR );
            Core.transform.localScale = new Vector3( StartSize, StartSize, StartSize);
            m_PulseCenterCR = StartCoroutine( PulseCR( Core.transform, StartSize ) );
        }
    }

    /// <summary>
    /// Grows from originalSize to EndSize, then shrinks back, each half lasting PulseSpeed; at 0.5
    /// seconds per beat each half takes 0.25 s.
    /// </summary>
    IEnumerator PulseCR( Transform objects, float originalSize )
    {
        Vector3 newScale = new Vector3( EndSize, EndSize, EndSize );
        Vector3 oldScale = new Vector3( originalSize, originalSize, originalSize);

        yield return LerpScaleCR( oldScale, newScale, objects );
        yield return LerpScaleCR( newScale, oldScale, objects );
        yield return null;
    }

    IEnumerator LerpScaleCR( Vector3 oldScale, Vector3 newScale, Transform objects )
    {
        float t = 0;
        while( t < PulseSpeed )
        {
            t += Time.deltaTime;
            // t / PulseSpeed can pass 1 on the last frame, but Vector3.Lerp clamps it, so the
            // scale ends exactly at newScale.
            objects.localScale = Vector3.Lerp( oldScale, newScale, t / PulseSpeed );
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Unlike SetCoreColor, this applies the colour at once in every state.
    /// </summary>
    public void SetFireflyColor(Color c)
    {
        FireFlyColor = c;
        ParticleSystem.MainModule fmain = FireflyPS.main;
        fmain.startColor = c;
    }

    public void SetCoreColor(Color c)
    {
        // A dead node ignores colour changes; in IDLE or SPAWN only the stored colour changes, and
        // OnHover or OnActivate applies it later.
        if (state == STATE.DED)
            return;
        CoreColor = c;
        ParticleSystem.MainModule cmain = CorePS.main;
        if (state >= STATE.HOVER)
        {

            cmain.startColor = c;
        }
    }
}
