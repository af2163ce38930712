public enum NoteState
{
    Inactive,
    Active,
    Hovered,
    Faded,
    Unused
}

/// <summary>
/// What a note becomes once it is completed.
/// </summary>
public enum OnSuccess
{
    FadeOut,
    Inactive
}
