using UnityEngine;

/// <summary>
/// Names a speaker: each asset is one speaker that clips and notes play on.
/// </summary>
[CreateAssetMenu(menuName = "FenteRix/Music/Speaker")]
public class SpeakerEnumerationDefinition : ScriptableObject
{
}
