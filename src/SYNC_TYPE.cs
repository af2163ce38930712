/// <summary>
/// The beat or bar that a note's move, or a clip, waits for.
/// </summary>
public enum SYNC_TYPE
{
    NONE,
    FIRST_BEAT,
    SECOND_BEAT,
    THIRD_BEAT,
    FOURTH_BEAT,
    SECOND_BAR,
    FOURTH_BAR,
    EIGTH_BAR,
    SIXTEENTH_BAR,
    TWO_BARS_AFTER_PARENT,
    FOUR_BARS_AFTER_PARENT,
    EIGHT_BARS_AFTER_PARENT,
    SIXTEEN_BARS_AFTER_PARENT
}
