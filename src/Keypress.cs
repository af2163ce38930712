/*
 * Records one press of a key, with the times it started and ended.
 */
using UnityEngine;

[System.Serializable]
public struct Keypress
{
    public KeyCode code;
    public TimePair time;
}

[System.Serializable]
public struct TimePair
{
    public float start;
    public float end;
}
