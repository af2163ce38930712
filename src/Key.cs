using System;
using UnityEngine;

/// <summary>
/// A piano key: its KeyCode or its owner presses it, and it plays m_Audio's clip on an AudioSource
/// of its own until it is released.
/// </summary>
[Serializable]
public class Key
{
    public enum KEY_STATE
    {
        RELEASED,
        PRESSED,
        HELD
    }

    public KeyAudioDefinition m_Audio;
    public KeyCode m_KeyCode;
    public float m_VolumeDefault = 1f;

    private KEY_STATE m_State;
    private AudioSource m_AudioSource;

    public KEY_STATE State
    {
        get { return m_State; }
    }

    public void Init(MonoBehaviour owner)
    {
        m_AudioSource = owner.gameObject.AddComponent<AudioSource>();
    }

    public void Update()
    {
        if (Input.GetKeyDown(m_KeyCode))
        {
            GoToState(KEY_STATE.PRESSED);
        }
        else if (Input.GetKeyUp(m_KeyCode))
        {
            GoToState(KEY_STATE.RELEASED);
        }
    }

    public void GoToState(KEY_STATE state)
    {
        if (state == m_State)
        {
            return;
        }
        m_State = state;

        if (state == KEY_STATE.PRESSED)
        {
            m_AudioSource.clip = m_Audio.onPressClip;
            m_AudioSource.volume = m_VolumeDefault;
            m_AudioSource.Play();
        }
        else if (state == KEY_STATE.RELEASED)
        {
            m_AudioSource.Stop();
        }
    }
}
