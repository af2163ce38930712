using UnityEngine;

/// <summary>
/// Names a speaker: each asset is one speaker that clips and notes play on.
/// </summary>
public class SpeakerEnumerationDefinition : ScriptableObject
{
}
