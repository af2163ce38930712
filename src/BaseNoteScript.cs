/*
 * Links player interaction with notes to beat-synced music and to progression between notes.
 * ProgressSong only sets a pending flag. The next Update plays the completion clips, flags the
 * move to the next notes, updates the note's state, spawns fireflies and may start the track. When
 * OnBeatSync is later called on a beat matching the note's own sync type, it records that beat,
 * deactivates and activates the linked notes, and retries clips that were queued because their
 * sync point had not yet come. Linked notes store this note as their parent, so their
 * parent-relative sync types count beats from the beat this note recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using System;

public class BaseNoteScript : MonoBehaviour
{
    protected delegate void OnChangeState(NoteState state);
    protected OnChangeState onChangeStateCallbacks;

    [SerializeField]
    protected VRTK_InteractableObject inter;

    //set the inital state for this particular note
    [Header("Note setup")]
    [SerializeField]
    protected NoteState state;


    [SerializeField]
    public OnSuccess interactedType;

    [SerializeField]
    public string m_AtmosTag;
    private bool changeOverTime;//This is not used.
    private int startBeat;//This is not used.
    protected bool changeState;
    private bool interacted;

    /// <summary>
    /// Set by ProgressSong and cleared by the next Update before it calls ProgressSongInternal, so
    /// several calls within one frame progress the song only once.
    /// </summary>
    private bool m_ProgessSongPending;

    [SerializeField]
    private SYNC_TYPE m_SyncType;

    /// <summary>
    /// These two arrays are not serialized, so they are filled only through SetNotesToActivate and
    /// SetNotesToDeactivate, which also register this note as the parent of each entry.
    /// </summary>
    [Header("Notes to activate and deactivate on success")]
    private BaseNoteScript[] notesToActivate;
    private BaseNoteScript[] notesToDeactivate;


    /// <summary>
    /// The note whose activation list holds this note; its ActivatedBeatCount is the origin for the
    /// *_AFTER_PARENT sync types.
    /// </summary>
    [SerializeField]
    private BaseNoteScript m_ParentActivatorNote;

    [SerializeField]
    private BaseNoteScript m_ParentDeactivatorNote;

    /// <summary>
    /// The BPMManager beat at which this note last moved on to its next notes; stays 0 until that
    /// happens.
    /// </summary>
    private int m_ActivatedBeatCount;

    // audio clips that will play when the note enters a certain state
    [Header("Vocolox Clips")]
    [SerializeField]
    public SpeakerEnumerationDefinition instrument;

    [SerializeField]
    private VocoloxClip[] m_VocoloxClipsOnActivate;

    [SerializeField]
    private VocoloxClip[] m_VocoloxClipsOnDeactivate;

    [SerializeField]
    private VocoloxClip[] m_VocoloxClipsOnInteract;

    [SerializeField]
    private VocoloxClip[] m_VocoloxClipsOnCompleted;

    [SerializeField]
    public bool m_StartsTrack;

    /// <summary>
    /// Holds clips whose sync point had not arrived when they were played; each OnBeatSync rechecks
    /// them.
    /// </summary>
    private List<VocoloxClip> m_VocoloxClipWaitingList = new List<VocoloxClip>();
    /// <summary>
    /// Matched clips are collected here and removed after the loop, because a List cannot be
    /// changed while foreach is enumerating it.
    /// </summary>
    private Stack<VocoloxClip> m_ExpiredVocoloxClipStack = new Stack<VocoloxClip>();

    protected SwarmBehaviour[] m_FireFlies;
    private Coroutine m_FireFliesSpawnCR;

    [SerializeField]
    private float m_FFSpawnUpTimeDuration = 1.0f;
    [SerializeField]
    private float m_FFSpawnUpTimeSpeedMax = 2.5f;
    [SerializeField]
    private float m_FFSpawnUpTimeSpeedMin = 0.5f;
    /// <summary>
    /// Set by MoveToNextSynchedNote and cleared by OnBeatSync once it has performed the move on a
    /// matching beat.
    /// </summary>
    private bool m_MovedNextNotes;

    public SYNC_TYPE SyncType
    {
        get
        {
            return m_SyncType;
        }
        set
        {
            m_SyncType = value;
        }
    }

    public int ActivatedBeatCount
    {
        get
        {
            return m_ActivatedBeatCount;
        }
    }

    /// <summary>
    /// Each obsolete accessor reads or writes only the first element's audioClip, so the array
    /// needs at least one non-null clip.
    /// </summary>
    [System.Obsolete("Use VocoloxClipsOnActivate")]
    public AudioClip AudioClipOnActivate
    {
    	get
    	{
    		return m_VocoloxClipsOnActivate[0].audioClip;
    	}
    	set
    	{
    		m_VocoloxClipsOnActivate[0].audioClip = value;
    	}
    }

    [System.Obsolete("Use VocoloxClipsOnDeactivate")]
    public AudioClip AudioClipOnDeactivate
    {
        get
        {
            return m_VocoloxClipsOnDeactivate[0].audioClip;
        }
        set
        {
            m_VocoloxClipsOnDeactivate[0].audioClip = value;
        }
    }

    [System.Obsolete("Use VocoloxClipsOnInteract")]
    public AudioClip AudioClipOnInteract
    {
        get
        {
            return m_VocoloxClipsOnInteract[0].audioClip;
        }
        set
        {
            m_VocoloxClipsOnInteract[0].audioClip = value;
        }
    }

    [System.Obsolete("Use VocoloxClipsOnCompleted")]
    public AudioClip AudioClipOnComplete
    {
        get
        {
            return m_VocoloxClipsOnCompleted[0].audioClip;
        }
        set
        {
            m_VocoloxClipsOnCompleted[0].audioClip = value;
        }
    }

    public VocoloxClip[] VocoloxClipsOnActivate
    {
    	get
    	{
    		return m_VocoloxClipsOnActivate;
    	}
    	set
    	{
    		m_VocoloxClipsOnActivate = value;
    	}
    }

    public VocoloxClip[] VocoloxClipsOnDeactivate
    {
    	get
    	{
    		return m_VocoloxClipsOnDeactivate;
    	}
    	set
    	{
    		m_VocoloxClipsOnDeactivate = value;
    	}
    }

    public VocoloxClip[] VocoloxClipsOnInteract
    {
    	get
    	{
    		return m_VocoloxClipsOnInteract;
    	}
    	set
    	{
    		m_VocoloxClipsOnInteract = value;
    	}
    }

    public VocoloxClip[] VocoloxClipsOnComplete
    {
    	get
    	{
    		return m_VocoloxClipsOnCompleted;
    	}
    	set
    	{
    		m_VocoloxClipsOnCompleted = value;
    	}
    }

    /// <summary>
    /// Stores the given array itself, not a copy, and makes this note the deactivator parent of
    /// each entry; a null entry throws in the loop.
    /// </summary>
    public void SetNotesToDeactivate(BaseNoteScript[] notes)
    {
        notesToDeactivate = notes;

        foreach(BaseNoteScript note in notes)
        {
            note.SetDeactivatorParent(this);
        }
    }

    /// <summary>
    /// Besides storing the array, makes this note the activator parent of each entry, which is
    /// where those notes' *_AFTER_PARENT syncs count from.
    /// </summary>
    public void SetNotesToActivate(BaseNoteScript[] notes)
    {
        notesToActivate = notes;
        foreach(BaseNoteScript note in notes)
        {
            note.SetActivatorParent(this);
        }
    }

    private void SetDeactivatorParent(BaseNoteScript parent)
    {
        m_ParentDeactivatorNote = parent;
    }

    private void SetActivatorParent(BaseNoteScript parent)
    {
        m_ParentActivatorNote = parent;
    }

    /// <summary>
    /// Returns 0 when no parent is set, so parent-relative syncs then count from beat 0.
    /// </summary>
    private int ParentActivatorBeatCount()
    {
        return (m_ParentActivatorNote == null) ? 0 : m_ParentActivatorNote.ActivatedBeatCount;
    }

    private int ParentDeactivatorBeatCount()
    {
        return (m_ParentDeactivatorNote == null) ? 0 : m_ParentDeactivatorNote.ActivatedBeatCount;
    }

    //returns how long until the pulse
    public float GetWaitTimeToPlay()
    {
        // A wait of 0 means play now; it is also returned when no BPMManager exists or the sync
        // type is NONE.
        if (BPMManager.Instance == null)
        {
            return 0.0f;
        }

        if (m_SyncType == SYNC_TYPE.NONE)
        {
            return 0.0f;
        }

        // Factors are in beats and assume four beats per bar, so FOURTH_BAR is 16. Unlisted types,
        // such as the parent-relative ones, keep 1 and so return 0.
        int waitFactor = 1;
        switch (m_SyncType)
        {
            case SYNC_TYPE.EIGTH_BAR:
                waitFactor = 32;
                break;
            case SYNC_TYPE.SECOND_BAR:
                waitFactor = 8;
                break;
            case SYNC_TYPE.FOURTH_BAR:
                waitFactor = 16;
                break;
            case SYNC_TYPE.SIXTEENTH_BAR:
                waitFactor = 64;
                break;
            case SYNC_TYPE.FIRST_BEAT:
                waitFactor = 1;
                break;
            case SYNC_TYPE.SECOND_BEAT:
                waitFactor = 2;
                break;
            case SYNC_TYPE.THIRD_BEAT:
                waitFactor = 3;
                break;
            case SYNC_TYPE.FOURTH_BEAT:
                waitFactor = 4;
                break;
        }

        // Example: FOURTH_BAR gives a factor of 16; at beat 37, 37 % 16 = 5, so 11 beats remain
        // and the wait is 11 × SecondsPerBeat.
        int mod = (BPMManager.Instance.CurrentBeat % waitFactor);
        if (mod == 0)
        {
            //playing on current pulse
            return 0.0f;
        }

        mod = waitFactor - mod; //get the beats till next wait point
        return mod * BPMManager.Instance.SecondsPerBeat;
    }

    // Use this for initialization
    protected void Start()
    {
        interacted = false;
        changeState = false;
        // Notes flagged m_StartsTrack become swarm anchors here; other notes are added as anchors
        // only when MoveToNextNotes activates them.
        if(m_StartsTrack)
        {
            SwarmManager.instance.AddAnchor(this.transform);
        }
    }

    /// <summary>
    /// Null entries are skipped; a null array throws. Clips on sync play at once, and the rest wait
    /// in m_VocoloxClipWaitingList until OnBeatSync finds them on sync.
    /// </summary>
    private void PlayOnSpeaker(VocoloxClip[] clips)
    {
        foreach(VocoloxClip c in clips)
        {
            if (c == null)
            {
                continue;
            }

            if (IsOnSync(c.synchType))
            {
                PlayVocoloxClip(c);
            }
            else
            {
                m_VocoloxClipWaitingList.Add(c);
            }
        }
    }

    private void PlayVocoloxClip(VocoloxClip clip)
    {
        if (clip == null)
        {
            return;
        }

        // With no SpeakerManager the clip is not played, yet a waiting clip is still removed from
        // the list by its caller.
        if (SpeakerManager.Instance)
        {
            SpeakerManager.Instance.PlayClip(clip.speaker, clip.audioClip, this);
        }
    }

    private void UpdateVocoloxClipWaitingList()
    {
        foreach(VocoloxClip clip in m_VocoloxClipWaitingList)
        {
            if (IsOnSync(clip.synchType))
            {
                PlayVocoloxClip(clip);
                m_ExpiredVocoloxClipStack.Push(clip);
            }
        }

        while(m_ExpiredVocoloxClipStack.Count > 0)
        {
            m_VocoloxClipWaitingList.Remove(m_ExpiredVocoloxClipStack.Pop());
        }
    }

    //move to next notes
    private void MoveToNextNotes()
    {
        // deactivate all the currently set notes to deactivate
        Debug.Log(name + " moving to next notes");
        // Both arrays must already be set through the setters. Deactivation only changes state,
        // stops the speaker and drops the anchor, and leaves the GameObject active; activation
        // also enables the GameObject. Null entries are only logged.
        for (int i = 0; i < notesToDeactivate.Length; i++)
        {
            if (notesToDeactivate[i] != null)
            {
                // deactivate the note
                notesToDeactivate[i].state = NoteState.Inactive;
                // Stop the speaker of your note.
                SpeakerManager.Instance.StopSpeaker(notesToDeactivate[i]);
                // Remove yourself from the swarm anchor
                SwarmManager.instance.RemoveAnchor(notesToDeactivate[i].transform);
            }
            else
            {
                Debug.Log(name + ": Notes to deactivate not set at " + i);
            }
        }

        // activate all the set notes to activate
        for (int i = 0; i < notesToActivate.Length; i++)
        {
            if (notesToActivate[i] != null)
            {
                // If the note was inactive, SetActive(true) runs its OnEnable at once, which plays
                // or queues its activate clips before its state becomes Active.
                notesToActivate[i].gameObject.SetActive(true);
                notesToActivate[i].state = NoteState.Active;
                // Add yourself to the swarm anchor 
                SwarmManager.instance.AddAnchor(notesToActivate[i].transform);
            }
            else
            {
                Debug.Log(name + ": Notes to activate not set at " + i);
            }
        }
    }

    /// <summary>
    /// Activate clips play or queue each time the object is enabled, including its first enable in
    /// the scene.
    /// </summary>
    void OnEnable()
    {
        PlayOnSpeaker(m_VocoloxClipsOnActivate);
    }

    /// <summary>
    /// Deactivate clips go through the same sync check, so they may be queued rather than played.
    /// </summary>
    protected void OnDisable()
    {
        PlayOnSpeaker(m_VocoloxClipsOnDeactivate);
    }

    // Update can be used by note mechanics to "poll" for example for touches.
    // This is a temporary solution until we can design a proper visual representation for notes that
    // are still receptive to interaction and should be interacted with.
    public void Update()
    {
        // G is a debug shortcut that acts like a successful interaction on an Active note.
        if (state == NoteState.Active && Input.GetKeyDown(KeyCode.G))
        {
            TryPlayOnInteractSound();
            ProgressSong("Debug keypress");
        }

        // Music processing is deferred to the next Update to guarantee that any Start() or Awake()
        // calls have finished.
        if (m_ProgessSongPending)
        {
            m_ProgessSongPending = false;
            ProgressSongInternal();
        }
    }

    protected void TryPlayOnInteractSound()
    {
        Debug.Log(name + " playing interaction sounds");
        PlayOnSpeaker(m_VocoloxClipsOnInteract);
    }

    private void DebugLogNote()
    {
    }

    private string AudioClipString(AudioClip clip)
    {
        string result;
        if(clip == null)
        {
            result = "null";
        }
        else
        {
            result = clip.name;
        }
        return result;

    }


    /// <summary>
    /// The reason argument does not affect anything; this only sets the pending flag, and the work
    /// runs in ProgressSongInternal on this note's next Update.
    /// </summary>
    protected void ProgressSong(string reason)
    {
        m_ProgessSongPending = true;
    }

    /// <summary>
    /// Order: completion clips, then flag the move for a later synced beat, then the state change,
    /// fireflies and anchor removal. For OnSuccess values other than Inactive and FadeOut the state
    /// is left as it was.
    /// </summary>
    private void ProgressSongInternal()
    {
        PlayOnSpeaker(m_VocoloxClipsOnCompleted);
        MoveToNextSynchedNote();

        if (interactedType == OnSuccess.Inactive)
        {
            state = NoteState.Inactive;
        }
        else if (interactedType == OnSuccess.FadeOut)
        {
            state = NoteState.Faded;
        }

        GameManager.Instance.OnCompletedPulseNote_SpawnFireFlies(this);


        // Remove yourself from the anchor and allow the spread behaviour to take over and
        // scatter the FireFlies over their allotted time. 
        SwarmManager.instance.RemoveAnchor(this.transform);
        if(m_StartsTrack)
        {
            BPMManager.Instance.StartTrack();
        }

    }

    /// <summary>
    /// Beat types match CurrentBeatInterval 1 to 4. Bar types need beat 1 of a bar whose number
    /// divides by 2, 4, 8 or 16; for SECOND_BAR, bar 6 beat 1 matches but bar 7 beat 1 does not.
    /// NONE and unlisted types always match.
    /// </summary>
    private bool IsOnSync(SYNC_TYPE type)
    {
        switch (type)
        {
            case SYNC_TYPE.NONE:
                {
                    return true;
                }
            case SYNC_TYPE.FIRST_BEAT:
                {
                    if (BPMManager.Instance.CurrentBeatInterval != 1)
                    {
                        return false;
                    }
                    break;
                }
            case SYNC_TYPE.SECOND_BEAT:
                {
                    if (BPMManager.Instance.CurrentBeatInterval != 2)
                    {
                        return false;
                    }
                    break;
                }
            case SYNC_TYPE.THIRD_BEAT:
                {
                    if (BPMManager.Instance.CurrentBeatInterval != 3)
                    {
                        return false;
                    }
                    break;
                }
            case SYNC_TYPE.FOURTH_BEAT:
                {
                    if (BPMManager.Instance.CurrentBeatInterval != 4)
                    {
                        return false;
                    }
                    break;
                }
            case SYNC_TYPE.SECOND_BAR:
                {
                    if (BPMManager.Instance.CurrentBar % 2 != 0 || BPMManager.Instance.CurrentBeatInterval != 1)
                    {
                        return false;
                    }
                    break;
                }
            case SYNC_TYPE.FOURTH_BAR:
                {
                    if (BPMManager.Instance.CurrentBar % 4 != 0 || BPMManager.Instance.CurrentBeatInterval != 1)
                    {
                        return false;
                    }
                    break;
                }
            case SYNC_TYPE.EIGTH_BAR:
                {
                    if (BPMManager.Instance.CurrentBar % 8 != 0 || BPMManager.Instance.CurrentBeatInterval != 1)
                    {
                        return false;
                    }
                    break;
                }
            case SYNC_TYPE.SIXTEENTH_BAR:
                {
                    if (BPMManager.Instance.CurrentBar % 16 != 0 || BPMManager.Instance.CurrentBeatInterval != 1)
                    {
                        return false;
                    }
                    break;
                }
            // The parent-relative types pass 8, 16, 32 and 64 beats, which are 2, 4, 8 and 16 bars
            // of four beats.
            case SYNC_TYPE.TWO_BARS_AFTER_PARENT:
                {
                    return IsSynchedToParent(8);
                }
            case SYNC_TYPE.FOUR_BARS_AFTER_PARENT:
                {
                    return IsSynchedToParent(16);
                }
            case SYNC_TYPE.EIGHT_BARS_AFTER_PARENT:
                {
                    return IsSynchedToParent(32);
                }
            case SYNC_TYPE.SIXTEEN_BARS_AFTER_PARENT:
                {
                    return IsSynchedToParent(64);
                }
            default:
                {
                    // Unsuported sync.
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Counts beats since the activator parent's recorded beat and matches each nonzero multiple of
    /// the interval; with the parent at beat 40 and an interval of 8, beats 48 and 56 match but 40
    /// and 44 do not.
    /// </summary>
    private bool IsSynchedToParent(int synchBeatValue)
    {
        int relativeBeat = BPMManager.Instance.CurrentBeat - ParentActivatorBeatCount();

        return (relativeBeat >= synchBeatValue) && (relativeBeat % synchBeatValue == 0);
    }

    public void OnBeatSync()
    {
        // The move needs both a pending completion and this note's own sync point, so a FOURTH_BAR
        // note completed mid-bar switches notes only at the next bar divisible by 4.
        if(m_MovedNextNotes && IsOnSync(m_SyncType))
        {
            // Recorded before the move, so notes just activated measure their parent-relative
            // syncs, their activate clips' included, from this beat.
            m_ActivatedBeatCount = BPMManager.Instance.CurrentBeat;
            MoveToNextNotes();
            if (AtmosphereManager.instance)
            {
                AtmosphereManager.instance.NotifyNoteCompleted(this);
            }

            // Cleared after the move, so one completion switches the notes only once.
            m_MovedNextNotes = false;

            SwarmManager.instance.TryBreakSwarm(m_AtmosTag);
        }

        // Queued clips are rechecked on every call, whether or not the note moved.
        UpdateVocoloxClipWaitingList();
    }

    public bool GetInteracted()
    {
        return interacted;
    }

    public void SetInteracted(bool val)
    {
        interacted = val;
    }

    /// <summary>
    /// Only flags the move; OnBeatSync carries it out on the next call where IsOnSync(m_SyncType)
    /// holds.
    /// </summary>
    public void MoveToNextSynchedNote()
    {
        m_MovedNextNotes = true;
    }

}
