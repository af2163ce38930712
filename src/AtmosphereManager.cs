/*
 * Applies the colour set and scene events tied to a completed note's atmosphere tag.
 * NotifyNoteCompleted compares the note's m_AtmosTag with each NoteKeyFrame's tag; on a match it
 * recolours the swarms listed under the primary and secondary ids, the spectrum visualizer and
 * every live pulse and streak note. The same tag is then checked against the solo-mode and ending
 * tags, which start or stop the solo set or begin the credit screens. Awake publishes the
 * component through the static instance, and OnDestroy clears it.
 */
using UnityEngine;

public class AtmosphereManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes or after it
    /// is destroyed; the last instance to wake wins.
    /// </summary>
    public static AtmosphereManager instance;

    [System.Serializable]
    public class NoteKeyFrame
    {
        public string noteTag;
        public Color PrimaryMoodColor;
        public Color SecondaryMoodColor;
        public Color PrimaryNoteColor;
        public Color SecondaryNoteColor;
    }

    [SerializeField] private string[] primarySwarmIDs;
    [SerializeField] private string[] secondarySwarmIDs;
    [SerializeField] private string m_SoloModeEnableTag;
    [SerializeField] private string m_SoloModeDisableTag;
    [SerializeField] private string m_EndingNoteTag;
    [SerializeField] private SpectrumVisualizer m_SpectrumVisualizer;
    [SerializeField] private NoteKeyFrame[] m_NoteKeyFrames;

    public void NotifyNoteCompleted(BaseNoteScript script)
    {
        // Every keyframe whose tag matches is applied in array order, so with duplicate tags the
        // last match's colours are the ones left.
        foreach (NoteKeyFrame nkf in m_NoteKeyFrames)
        {
            if (script.m_AtmosTag == nkf.noteTag)
            {
                // set primary swarms
                foreach (string swarmID in primarySwarmIDs)
                {
                    var SwarmEntities = SwarmBehaviour.GetSwarmEntities(swarmID);
                    // Null means no swarm member with that cluster id has run Awake yet; that id
                    // is skipped.
                    if (SwarmEntities == null)
                    {
                        continue;
                    }

                    foreach (SwarmBehaviour sb in SwarmEntities)
                    {
                        sb.SetColor(nkf.PrimaryMoodColor);
                    }
                }

                // set secondary swarms
                foreach (string swarmID in secondarySwarmIDs)
                {
                    var SwarmEntities = SwarmBehaviour.GetSwarmEntities(swarmID);

                    if (SwarmEntities == null)
                    {
                        continue;
                    }

                    foreach (SwarmBehaviour sb in SwarmEntities)
                    {
                        sb.SetColor(nkf.SecondaryMoodColor);
                    }
                }

                // The visualizer shares the secondary mood colour with the secondary swarms.
                m_SpectrumVisualizer.SetColor(nkf.SecondaryMoodColor, true);


                // update pulse notes
                foreach(PulseNode pulse in NoteManagerScript.listOfPulses)
                {
                    // Unity's object check skips entries in the static lists whose objects have
                    // been destroyed.
                    if(pulse)
                    {
                        pulse.SetCoreColor(nkf.PrimaryNoteColor);
                        pulse.SetFireflyColor(nkf.SecondaryNoteColor);
                    }
                }

                // update streak notes
                foreach (StreakNode streak in NoteManagerScript.listOfStreaks)
                {
                    if (streak)
                    {
                        streak.SetPrimaryColor(nkf.PrimaryNoteColor);
                        streak.SetSecondaryColor(nkf.SecondaryNoteColor);
                    }
                }
            }
        }

        // Runs whether or not a keyframe matched, so one tag can both recolour and toggle solo
        // mode; if both solo tags were equal, only the start branch runs.
        if (script.m_AtmosTag == m_SoloModeEnableTag)
        {
            SoloModeManager.instance.StartSoloSet();
        }
        else if (script.m_AtmosTag == m_SoloModeDisableTag)
        {
            SoloModeManager.instance.StopSoloSet();
        }

        // Independent of the checks above, so the ending tag may also recolour or toggle solo
        // mode.
        if (script.m_AtmosTag == m_EndingNoteTag)
        {
            AudioSource[] audios = SpeakerManager.Instance.GetNotesAudioSources(script);
            // With no audio sources for the note, the credit screens start with a null audio
            // source.
            AudioSource audio = audios.Length == 0 ? null : audios[0];

            SplashScreenManager.instance.StartCreditScreens(audio);
        }
    }

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
