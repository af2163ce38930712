using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The beat clock of the song: plays the track through its BeatController and counts the beats,
/// four to a bar. Inside a beat's callbacks CurrentBeat is that beat, from 0; between beats it is
/// the beat to come.
/// </summary>
[RequireComponent(typeof(BeatController))]
public class BPMManager : MonoBehaviour
{
    public static BPMManager Instance = null;

    [SerializeField]
    private AudioClip m_Track;
    [SerializeField]
    private float m_BPM = 120f;

    private BeatController m_BeatController;
    private int m_CurrentBeat;

    private UnityEvent m_OnBeat = new UnityEvent();

    public float BPM
    {
        get { return m_BPM; }
    }

    public float SecondsPerBeat
    {
        get { return 60f / m_BPM; }
    }

    public int CurrentBeat
    {
        get { return m_CurrentBeat; }
    }

    public int CurrentBeatInterval
    {
        get { return m_CurrentBeat % 4 + 1; }
    }

    public int CurrentBar
    {
        get { return m_CurrentBeat / 4; }
    }

    void Awake()
    {
        Instance = this;
        m_BeatController = GetComponent<BeatController>();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void StartTrack()
    {
        m_CurrentBeat = 0;
        m_BeatController.Init(m_Track, m_BPM, OnBeat);
        m_BeatController.Play();
    }

    public void RegisterOnBeatEvent(UnityAction callback)
    {
        m_OnBeat.AddListener(callback);
    }

    private void OnBeat()
    {
        m_OnBeat.Invoke();
        m_CurrentBeat++;
    }
}
