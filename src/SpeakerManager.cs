/*
 * Plays a note's clip on the AudioSource of the first speaker entry holding the given definition
 * and records that source as the note's. Later it finds the note's still-playing sources from that
 * record and stops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the notes' clips on the speakers that their SpeakerEnumerationDefinition names, and
/// remembers which note each speaker plays for.
/// </summary>
public class SpeakerManager : MonoBehaviour
{
    [Serializable]
    public class Speaker
    {
        public SpeakerEnumerationDefinition speaker;
        public AudioSource audioSource;
    }

    public static SpeakerManager Instance = null;

    [SerializeField]
    private Speaker[] m_Speakers;

    /// <summary>
    /// Each source maps to one note: a later PlayClip on the same source replaces the earlier note,
    /// and entries are never removed.
    /// </summary>
    private Dictionary<AudioSource, BaseNoteScript> m_SourceNotes = new Dictionary<AudioSource, BaseNoteScript>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void PlayClip(SpeakerEnumerationDefinition speaker, AudioClip clip, BaseNoteScript note)
    {
        foreach (Speaker s in m_Speakers)
        {
            if (s.speaker == speaker)
            {
                s.audioSource.clip = clip;
                s.audioSource.Play();
                m_SourceNotes[s.audioSource] = note;
                return;
            }
        }
        Debug.LogWarning(note.name + ": no speaker " + speaker);
    }

    public void StopSpeaker(BaseNoteScript note)
    {
        foreach (AudioSource source in GetNotesAudioSources(note))
        {
            source.Stop();
        }
    }

    public AudioSource[] GetNotesAudioSources(BaseNoteScript note)
    {
        List<AudioSource> sources = new List<AudioSource>();
        foreach (KeyValuePair<AudioSource, BaseNoteScript> pair in m_SourceNotes)
        {
            // Finished sources stay in the map but are skipped here because they no longer play.
            if (pair.Value == note && pair.Key.isPlaying)
            {
                sources.Add(pair.Key);
            }
        }
        return sources.ToArray();
    }
}
