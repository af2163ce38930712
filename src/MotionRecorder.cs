/*
 * Editor-side tool that records VR controller motion into MotionGraphDefinition assets. A hotkey
 * toggles m_IsRecording; while it is on, Update calls HandleInput every frame, which reads the
 * VRTK trigger axes. Holding the left trigger carries a pulse-note ghost on the left controller
 * and, on release, records its single position and saves an asset. Holding the right trigger
 * samples right-controller positions with elapsed times into a new recording, draws them as a
 * line, and saves on release. Pulling both triggers at once destroys every ghost and line made so
 * far and cancels both strokes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using UnityEngine.Events;
using VRTK;

public class MotionRecorder : MonoBehaviour
{

    /// <summary>
    /// A concrete subclass lets the event be serialized and wired in the inspector; it is invoked
    /// with the new recording state after each hotkey toggle.
    /// </summary>
    [System.Serializable]
    public class OnToggleRecordEvent : UnityEvent<bool> {}

    public enum RECORDING_TYPE
    {
        ONE_HANDED,
        TWO_HANDED
    }

    public enum TIMESTAMP_TYPE
    {
        NONE,
        PREFIX,
        POSTFIX
    }

    [SerializeField] private VRTK_ControllerEvents m_LeftController;
    [SerializeField] private VRTK_ControllerEvents m_RightController;

    [Header("Recording settings")]
    [Tooltip("Time to wait inbetween snapshots, 0 will be 1 snapshot per frame")]
    [SerializeField] private float m_RecordRate;

    [Header("Controls")]
    [SerializeField] private bool m_IsRecording;
    [SerializeField] private OnToggleRecordEvent m_OnToggleRecordEvent;
    private Coroutine m_RecordingCR;
    private MotionGraphDefinition m_CurrentRecording;
    [SerializeField] GameObject pulseNoteGhost;
    /// <summary>
    /// Seconds since the last NewRecording; advanced in Update after input handling and stored as
    /// each streak point's frame time.
    /// </summary>
    private float m_frametime = 0;
    private bool m_recordingstreanote = false;
    private bool m_recordingpulsenote = false;
    private GameObject CurrentPulseNote;
    private GameObject CurrentStreaknote;
    /// <summary>
    /// Kept so a two-trigger press can destroy everything placed this session; saved assets are
    /// left alone.
    /// </summary>
    private List<GameObject> CreatedPulseNotes = new List<GameObject>();
    private List<GameObject> CreatedStreakNotes = new List<GameObject>();

    [Header("Hotkeys")]
    [SerializeField] private KeyCode m_ToggleRecordPrimary = KeyCode.Return;
    [SerializeField] private KeyCode m_ToggleRecordSecondary = KeyCode.Space;

    [Header("Minimum distance between positions")]
    [SerializeField] private float m_mindist = 1.0f;

    [SerializeField]private RECORDING_TYPE m_RecordingType = RECORDING_TYPE.TWO_HANDED;

    [Header("Output settings")]

    [SerializeField] private string m_RecordingName = "motion_graph_";

    [Tooltip("Folder inside resources to place new recordings")]
    [SerializeField] private string m_ResourcesOutputFolder = "recordings";
    [SerializeField] private TIMESTAMP_TYPE m_TimestampType = TIMESTAMP_TYPE.PREFIX;

    // eg "dd-MM-YYYY-hh:mm:ss"
    [SerializeField] private string m_TimeFormatStr = "ddMMyyyy HHmmss";

    public string ResourcesOutputFolder
    {
        get { return m_ResourcesOutputFolder; }
    }

    // Use this for initialization
    void Start()
    {
        m_RecordingCR = StartCoroutine(RecordingCR());
    }

    private void RecordPulseNote()
    {
        // A pulse note is a single point with time 0; its ghost is kept for Clear only if
        // AddNewPoint accepts it, yet HandleInput saves the asset in either case.
        if(m_CurrentRecording.AddNewPoint(CurrentPulseNote.transform.position, 0.0f, m_mindist))
        {
            CreatedPulseNotes.Add(CurrentPulseNote);
        }
        else
        {
            Destroy(CurrentPulseNote);
        }
    }

    private void RecordStreakNote()
    {
        // With m_RecordRate at 0 every frame is a candidate; otherwise samples are throttled, e.g.
        // a rate of 0.05 means at least 0.05 s of m_frametime between points.
        if (m_RecordRate != 0 && m_CurrentRecording.points.Count > 0)
        {
            if (m_frametime - m_CurrentRecording.points[m_CurrentRecording.points.Count - 1].frameTime < m_RecordRate)
            {
                return;
            }
        }
        // The line's vertex count follows the recording's point count and only the newest vertex
        // is written, so earlier vertices keep the positions set on earlier frames.
        if(m_CurrentRecording.AddNewPoint(GameManager.Instance.RightController.transform.position, m_frametime, m_mindist))
        {
            LineRenderer lr = CurrentStreaknote.GetComponent<LineRenderer>();
            lr.startWidth = 0.005f;
            lr.endWidth = 0.005f;
            lr.positionCount = m_CurrentRecording.points.Count;
            lr.SetPosition(lr.positionCount - 1, GameManager.Instance.RightController.transform.position);
        }
    }

    private void Clear()
    {
        for (int i = 0; i < CreatedPulseNotes.Count; i++)
        {
            Destroy(CreatedPulseNotes[i]);
        }
        CreatedPulseNotes.Clear();

        for (int i = 0; i < CreatedStreakNotes.Count; i++)
        {
            Destroy(CreatedStreakNotes[i]);
        }
        CreatedStreakNotes.Clear();
    }

    private void HandleInput()
    {
        if(!m_IsRecording)
        {
            return;
        }

        // Checked first so neither single-trigger branch runs on the same frame; a pulse ghost in
        // progress is not in CreatedPulseNotes yet, so it is destroyed here separately, while the
        // streak line is already listed and Clear removes it.
        if (m_LeftController.GetTriggerAxis() > 0.5 && m_RightController.GetTriggerAxis() > 0.5)
        {
            Clear();
            if (m_recordingpulsenote)
            {
                Destroy(CurrentPulseNote);
            }
            m_recordingpulsenote = false;
            m_recordingstreanote = false;
            return;
        }

        // Starts on the press edge: only when no pulse is in progress, so holding the trigger does
        // not spawn more ghosts.
        if (!m_recordingpulsenote && m_LeftController.GetTriggerAxis() > 0.5f)
        {
            NewRecording();
            CurrentPulseNote = Instantiate(pulseNoteGhost);
            m_recordingpulsenote = true;
        }

        // A value of exactly 0.5 neither starts nor ends a stroke; below it, the ghost's last
        // position is recorded and the asset saved.
        if (m_recordingpulsenote && m_LeftController.GetTriggerAxis() < 0.5)
        {
            RecordPulseNote();
            SaveAsset();
            m_recordingpulsenote = false;

        }

        if (m_recordingpulsenote)
        {
            // Moved after the release check, so the position recorded on release is the one set on
            // the previous frame.
            CurrentPulseNote.transform.position = GameManager.Instance.LeftController.transform.position;
        }

        if (!m_recordingstreanote && m_RightController.GetTriggerAxis() > 0.5f)
        {
            NewRecording();
            // The line object is listed at once, unlike pulse ghosts, which are listed only when
            // their point is accepted.
            CurrentStreaknote = new GameObject();
            CurrentStreaknote.AddComponent<LineRenderer>();
            CreatedStreakNotes.Add(CurrentStreaknote);
            m_recordingstreanote = true;
        }
        if (m_recordingstreanote && m_RightController.GetTriggerAxis() < 0.5)
        {
            // Saves the points sampled so far; no sample is taken on the release frame.
            SaveAsset();
            m_recordingstreanote = false;
        }

        if (m_recordingstreanote)
        {
            RecordStreakNote();
        }
    }

    private void NewRecording()
    {
        // Each stroke gets a fresh asset object and its time restarts at zero.
        m_CurrentRecording = ScriptableObject.CreateInstance<MotionGraphDefinition>();
        m_frametime = 0;
    }

    private void SaveAsset()
    {
        // With the default format and PREFIX, the name is the formatted time followed by
        // "motion_graph_"; with NONE every save uses the same name.
        string timeStamp = DateTime.Now.ToString(m_TimeFormatStr);
        string recordingName = m_RecordingName;
        if (m_TimestampType == TIMESTAMP_TYPE.PREFIX)
        {
            recordingName = timeStamp + recordingName;
        }
        else if (m_TimestampType == TIMESTAMP_TYPE.POSTFIX)
        {
            recordingName = recordingName + timeStamp;
        }
        m_CurrentRecording.recordingTimeStamp = timeStamp;
        // Goes through the editor asset database to
        // Assets/Resources/<m_ResourcesOutputFolder>/<name>.asset.
        UnityEditor.AssetDatabase.CreateAsset(m_CurrentRecording, "Assets/Resources/" + m_ResourcesOutputFolder + "/" + recordingName + ".asset");
    }

    private IEnumerator RecordingCR()
    {
        if(!m_IsRecording)
        {
            yield return null;
        }

        if(m_CurrentRecording == null)
        {
            yield return null;
        }

        yield return new WaitForSeconds(m_RecordRate);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(m_ToggleRecordPrimary) || Input.GetKeyDown(m_ToggleRecordSecondary))
        {
            // Toggling off does not end a stroke in progress; HandleInput just stops, and the
            // stroke continues once recording is toggled on again.
            m_IsRecording = !m_IsRecording;
            m_OnToggleRecordEvent.Invoke(m_IsRecording);
        }
        HandleInput();
        // Advanced after HandleInput, so the first sample of a new streak gets time 0.
        m_frametime += Time.deltaTime;
    }
}
