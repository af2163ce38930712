/*
 * Records timed key presses. Update runs only while m_Recording is true, and during that time it
 * advances a timer. On each press it stores the start time in m_RecordingBuffer, and on each
 * release it appends a Keypress holding the key and its start/end pair to m_RecordedKeys. Start
 * must fill the buffer for every recordable key before any recording, because Update indexes the
 * dictionary directly. StartRecording zeroes the timer but keeps earlier presses; ClearRecording
 * removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeypressRecorder : MonoBehaviour {

    [SerializeField]
    bool m_Recording;

    [SerializeField]
    float timer;
    [SerializeField]
    KeyCode[] m_RecordableKeys;
    Dictionary<KeyCode, TimePair> m_RecordingBuffer = new Dictionary<KeyCode, TimePair>();

    List<Keypress> m_RecordedKeys = new List<Keypress>();

    void Start()
    {
        // Initialise dictionary for recording.
        foreach(KeyCode code in m_RecordableKeys)
        {
            m_RecordingBuffer[code] = new TimePair();
        }
    }

    public void StartRecording()
    {
        m_Recording = true;
        // Times are measured from this call, so presses from an earlier session can have larger
        // times than presses from this one.
        timer = 0f;
    }

    public void StopRecording()
    {
        m_Recording = false;
    }

    public void ClearRecording()
    {
        m_RecordedKeys.Clear();
    }

    void Update()
    {
        if (!m_Recording)
        {
            return;
        }

        timer += Time.deltaTime;
        foreach(KeyCode code in m_RecordableKeys)
        {
            // Check for start of press.
            if (Input.GetKeyDown(code))
            {
                var time = m_RecordingBuffer[code];
                time.start = timer;
                m_RecordingBuffer[code] = time;     // Since struct, we have to reassign after key-editing.
            }

            // Check for end of press.
            if (Input.GetKeyUp(code))
            {
                var time = m_RecordingBuffer[code];
                time.end = timer;
                m_RecordingBuffer[code] = time;
                var newKey = new Keypress();
                newKey.code = code;
                // If a key was already held when recording began, there is no key-down in this
                // session, so start keeps whatever the buffer held from an earlier press.
                newKey.time = m_RecordingBuffer[code];
                m_RecordedKeys.Add(newKey);
            }
        }
    }
}
