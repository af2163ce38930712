/*
 * Plays a clip on the attached AudioSource and fires a beat callback every 60/BPM seconds while it
 * plays unpaused. Init must run first; until then the public controls do nothing. Each public
 * control checks the playing and paused flags and hands off to a private handler, which runs its
 * optional callback before changing the flags and the AudioSource. Update counts beats down from a
 * shared timer and reports when the clip ends.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BeatController : MonoBehaviour
{
    private OnBeatEvent m_OnBeat;

    private OnFinishAudioClipEvent m_OnFinish;
    private OnPauseAudioClipEvent m_OnPause;
    private OnUnpauseAudioClipEvent m_OnUnpause;
    private OnStartAudioClipEvent m_OnStart;
    private OnStopAudioClipEvent m_OnStop;

    private bool m_Inited;
    private bool m_Playing;
    private bool m_Paused;

    private float m_BeatTimer;

    private AudioSource m_AudioSource;
    private float m_SPB;

    private float SeccondsPerBeat(float BPM)
    {
        // For example, 120 BPM gives 0.5 seconds per beat.
        return 60f / BPM;
    }

    public float GetSPB()
    {
        return m_SPB;
    }

    /// <summary>
    /// Calling this again replaces the clip and every callback without stopping current playback.
    /// </summary>
    public void Init(AudioClip clip, float BPM, OnBeatEvent onBeat, OnStartAudioClipEvent onStart = null, OnStopAudioClipEvent onStop = null, OnFinishAudioClipEvent onFinish = null, OnPauseAudioClipEvent onPause = null, OnUnpauseAudioClipEvent onUnpause = null)
    {
        m_AudioSource.clip = clip;
        m_SPB = SeccondsPerBeat(BPM);

        m_OnBeat = onBeat;
        m_OnFinish = onFinish;
        m_OnStart = onStart;
        m_OnPause = onPause;
        m_OnUnpause = onUnpause;
        m_OnStop = onStop;

        m_Inited = true;
    }
    public void Play()
    {
        if(!m_Inited)
        {
            return;
        }
        // Once the clip has finished, m_Playing is false again, so Play restarts it from the
        // beginning.
        if(m_Playing)
        {
            return;
        }
        OnStart();
    }
    public void Stop()
    {
        if(!m_Inited)
        {
            return;
        }
        if (!m_Playing)
        {
            return;
        }
        OnStop();
    }

    public void Pause()
    {
        if (!m_Inited)
        {
            return;
        }
        if (!m_Playing)
        {
            return;
        }
        if(m_Paused)
        {
            return;
        }
        OnPause();        
    }
    public void Unpause()
    {
        if (!m_Inited)
        {
            return;
        }
        if (!m_Playing)
        {
            return;
        }
        if(!m_Paused)
        {
            return;
        }
        OnUnpause();
    }

    private void OnBeat()
    {
        if(m_OnBeat!=null)
        {
            m_OnBeat();
        }
    }
    private void OnStart()
    {
        // Each handler runs its callback before changing state, so the callback still sees the
        // previous state.
        if(m_OnStart!=null)
        {
            m_OnStart();
        }
        m_Playing = true;
        // A zero timer makes the first beat fire on the next Update.
        m_BeatTimer = 0f;
        m_AudioSource.Play();
    }
    private void OnStop()
    {
        if(m_OnStop!=null)
        {
            m_OnStop();
        }
        m_Playing = false;
        // Clearing the pause flag here keeps a later Play from being frozen by the paused check in
        // Update.
        m_Paused = false;
        m_AudioSource.Stop();
    }
    private void OnFinish()
    {
        if(m_OnFinish!=null)
        {
            m_OnFinish();
        }
        m_Playing = false;
    }
    private void OnPause()
    {
        if (m_OnPause != null)
        {
            m_OnPause();
        }
        m_AudioSource.Pause();
        m_Paused = true;
    }
    private void OnUnpause()
    {
        if(m_OnUnpause!=null)
        {
            m_OnUnpause();
        }
        m_Paused = false;
        m_AudioSource.UnPause();
    }

	// Use this for initialization
	void Awake ()
    {
        // The AudioSource is cached here because Init assigns the clip to it.
        m_AudioSource = GetComponent<AudioSource>();
	}
    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
		if(!m_Playing)
        {
            return;
        }
        if(m_Paused)
        {
            return;
        }

        // The overshoot is carried over to the next interval, so the beats keep time with the music.
        m_BeatTimer -= Time.deltaTime;
        if(m_BeatTimer <= 0)
        {
            OnBeat();
            // Only one interval is added per frame. For example, with 0.5 seconds per beat, a
            // timer of 0.1 and a 0.3 second frame, the timer drops to -0.2, one beat fires, and it
            // becomes 0.3.
            m_BeatTimer += m_SPB;
        }

        // A paused source is skipped by the earlier return, so this only sees a clip that has run
        // out.
        if(!m_AudioSource.isPlaying)
        {
            OnFinish();
        }
	}
}
