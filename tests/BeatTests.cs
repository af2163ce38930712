/*
 * Checks the beat clock and what hangs off it by running frames of Dt and reading beat counts,
 * AudioSource state and material colours. Between beats BPMManager's CurrentBeat is the beat still
 * to come, so a clip that starts in a frame is put down to CurrentBeat - 1. UntilBeat uses the
 * same rule to stop just past a beat.
 */
using UnityEngine;
using VRTK;
using Xunit;

public class BeatTests : SceneTest
{
    private BPMManager Clock(float bpm)
    {
        return Set(Add<BPMManager>("Beat"), "m_Track", Tone(220f, 130f, 1000), "m_BPM", bpm);
    }

    /// <summary>Runs frames until the clock has fired the given beat.</summary>
    private static void UntilBeat(BPMManager clock, int beat)
    {
        // Stops in the first frame where CurrentBeat passes beat. It runs no frame if that has
        // already happened, and it never ends if the clock stalls.
        while (clock.CurrentBeat <= beat)
            Host.Frame(Dt);
    }

    private static VocoloxClip Clip(SpeakerEnumerationDefinition speaker, SYNC_TYPE sync)
    {
        VocoloxClip clip = ScriptableObject.CreateInstance<VocoloxClip>();
        clip.audioClip = Tone(440f, 10f, 1000);
        clip.speaker = speaker;
        clip.synchType = sync;
        return clip;
    }

    [Fact]
    public void NoteClipsPlayOnTheBeatOfTheirSync()
    {
        BPMManager clock = Clock(120f);
        SpeakerEnumerationDefinition lead = ScriptableObject.CreateInstance<SpeakerEnumerationDefinition>();
        SpeakerEnumerationDefinition bass = ScriptableObject.CreateInstance<SpeakerEnumerationDefinition>();
        AudioSource leadSource = Add<AudioSource>("Lead"), bassSource = Add<AudioSource>("Bass");
        // Each speaker definition maps to its own AudioSource, so the source that plays shows
        // which clip fired.
        Set(Add<SpeakerManager>("Speakers"), "m_Speakers", new[]
        {
            new SpeakerManager.Speaker { speaker = lead, audioSource = leadSource },
            new SpeakerManager.Speaker { speaker = bass, audioSource = bassSource }
        });
        GameObject noteObject = Make("Note", null, typeof(VRTK_InteractableObject), typeof(PulseNoteScript));
        Set(noteObject.GetComponent<PulseNoteScript>(), "inter", noteObject.GetComponent<VRTK_InteractableObject>(),
            "m_VocoloxClipsOnActivate", new[] { Clip(lead, SYNC_TYPE.FOURTH_BEAT), Clip(bass, SYNC_TYPE.SECOND_BAR) });
        // The note starts inactive, so neither clip can fire before it is enabled.
        noteObject.SetActive(false);
        Play();
        clock.StartTrack();
        UntilBeat(clock, 0);
        // Enabled between beats 0 and 1, as a parent note enables it: both clips must wait.
        noteObject.SetActive(true);
        int leadBeat = -1, bassBeat = -1;
        // At 120 BPM a beat is 0.5 s; the loop stops just after beat 10 fires.
        while (clock.CurrentBeat <= 10)
        {
            Host.Frame(Dt);
            // Between beats CurrentBeat is the beat to come.
            if (leadBeat < 0 && leadSource.isPlaying)
                leadBeat = clock.CurrentBeat - 1;
            if (bassBeat < 0 && bassSource.isPlaying)
                bassBeat = clock.CurrentBeat - 1;
        }
        // With the note enabled after beat 0, the FOURTH_BEAT clip starts on beat 3 and the
        // SECOND_BAR clip on beat 8.
        Assert.Equal(3, leadBeat);
        Assert.Equal(8, bassBeat);
        // Played once: beat 7 did not restart it.
        Assert.True(leadSource.time > 3f);
    }

    [Fact]
    public void ClockKeepsItsBpmAtAFrameRateThatDoesNotDivideTheBeat()
    {
        BPMManager clock = Clock(140f);
        Play();
        clock.StartTrack();
        // At 140 BPM a beat lasts 60 / 140 ≈ 0.4286 s, so 120 s hold 280 beats. Frames of Dt do
        // not fit a beat exactly, and a clock that dropped the leftover each beat would drift
        // outside 279 to 281.
        Seconds(120f);
        Assert.InRange(clock.CurrentBeat, 279, 281);
    }

    [Fact]
    public void BeatControllerPausesUnpausesFinishesAndStops()
    {
        BeatController controller = Add<BeatController>("Beat");
        AudioSource source = controller.GetComponent<AudioSource>();
        Play();
        int beats = 0, starts = 0, stops = 0, finishes = 0, pauses = 0, unpauses = 0;
        controller.Init(Tone(220f, 2f, 1000), 120f, () => beats++, () => starts++, () => stops++, () => finishes++, () => pauses++, () => unpauses++);
        controller.Play();
        // Beats fire at 0 and 0.5 s of play, so 0.75 s gives 2.
        Seconds(0.75f);
        Assert.Equal(2, beats);
        controller.Pause();
        // A second Pause while already paused gives no second pause callback, and the paused
        // second adds no beat and no finish.
        controller.Pause();
        Seconds(1f);
        Assert.Equal(1, pauses);
        Assert.False(source.isPlaying);
        Assert.Equal(2, beats);
        Assert.Equal(0, finishes);
        controller.Unpause();
        // Play resumes at 0.75 s; half a second more reaches 1.25 s, past the beat at 1.0, so
        // beats becomes 3.
        Seconds(0.5f);
        Assert.Equal(1, unpauses);
        Assert.True(source.isPlaying);
        Assert.Equal(3, beats);
        // Once the track ends, finish fires once, and later seconds add neither finishes nor
        // beats.
        Seconds(2f);
        Assert.False(source.isPlaying);
        Assert.Equal(1, finishes);
        int beatsAtEnd = beats;
        Seconds(1f);
        Assert.Equal(1, finishes);
        Assert.Equal(beatsAtEnd, beats);
        // Playing again counts a second start; Stop then counts a stop without counting a finish.
        controller.Play();
        Frames(1);
        Assert.Equal(2, starts);
        Assert.True(source.isPlaying);
        controller.Stop();
        Frames(1);
        Assert.Equal(1, stops);
        Assert.False(source.isPlaying);
        Assert.Equal(1, finishes);
    }

    private Renderer NewBlinker(string name, int beat)
    {
        // Each blinker gets its own material with white emission and a beatOffset: 0 for On, 1 for
        // Off and 2 for Half.
        var material = new Material();
        material.SetColor("_EmissionColor", Color.white);
        GameObject go = Make(name, null, typeof(MeshRenderer), typeof(Blinker));
        Set(go.GetComponent<Blinker>(), "beatOffset", beat);
        return Set(go.GetComponent<Renderer>(), "m_Material", material);
    }

    private static float Glow(Renderer renderer)
    {
        return renderer.material.GetColor("_EmissionColor").r;
    }

    [Fact]
    public void BlinkersPulseOnOffAndHalfBeats()
    {
        BPMManager clock = Clock(120f);
        Renderer on = NewBlinker("On", 0), off = NewBlinker("Off", 1), half = NewBlinker("Half", 2);
        Play();
        clock.StartTrack();
        // At 120 BPM a pulse rises for 7.5 frames and falls for 7.5; OFF waits 15 frames first.
        UntilBeat(clock, 1);
        Frames(7);
        Assert.True(Glow(on) > 0.8f);
        Assert.True(Glow(off) < 0.2f);
        Assert.True(Glow(half) < 0.2f);
        Frames(15);
        Assert.True(Glow(on) < 0.2f);
        Assert.True(Glow(off) > 0.8f);
        Assert.True(Glow(half) < 0.2f);
        // Half stays dark through the pulses after beat 1 and lights with On after beat 2, while
        // Off is dark again.
        UntilBeat(clock, 2);
        Frames(7);
        Assert.True(Glow(on) > 0.8f);
        Assert.True(Glow(half) > 0.8f);
        Assert.True(Glow(off) < 0.2f);
    }
}
