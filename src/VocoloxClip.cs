using UnityEngine;

/* 
  The idea is to be able to create these clips and use these clips for sound-specific events
  in the game, for example: On pulse match, on fire fly interact, on relic match, etc.

  [Usage]:
  --------
  You can create multiple Vocolox Clips using the Create Asset Menu. Once they are created,
  you can set the speaker which denotes which speaker these clips are being played out of.
*/

[CreateAssetMenu(menuName = "FenteRix/Music/Vocolox Clip")]
public class VocoloxClip : ScriptableObject
{
  public AudioClip audioClip;
  public SpeakerEnumerationDefinition speaker;
  /// <summary>
  /// With NONE the clip plays at once; other values make a note hold it until that beat or bar.
  /// </summary>
  public SYNC_TYPE synchType;
}
