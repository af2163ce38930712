using UnityEngine;

/// <summary>
/// The sound of a piano key. Keys sort by the asset's name.
/// </summary>
public class KeyAudioDefinition : ScriptableObject
{
    public AudioClip onPressClip;
}
