// The callbacks that BeatController.Init takes.
public delegate void OnBeatEvent();
/// <summary>
/// BPMManager.StartTrack hands Init only its beat callback, OnBeat.
/// </summary>
public delegate void OnStartAudioClipEvent();
public delegate void OnStopAudioClipEvent();
public delegate void OnFinishAudioClipEvent();
public delegate void OnPauseAudioClipEvent();
public delegate void OnUnpauseAudioClipEvent();
