/*
 * Exercises the key classes: the keyboard-driven test piano, and solo mode, which lays keys out in
 * the scene and swaps their clips on the beat. NewKey gives each key an audio definition with one
 * press clip, which the solo sets later overwrite. Solo tests start a BPMManager on a long tone
 * and use UntilBeat to reach the beats on which sets change. Playback is read from each key's own
 * m_AudioSource.
 */
using UnityEngine;
using VRTK;
using Xunit;

public class KeyTests : SceneTest
{
    private static Key NewKey(string sound, KeyCode code, AudioClip clip)
    {
        KeyAudioDefinition audio = ScriptableObject.CreateInstance<KeyAudioDefinition>();
        audio.name = sound;
        audio.onPressClip = clip;
        return new Key { m_Audio = audio, m_KeyCode = code };
    }

    [Fact]
    public void TestPianoPlaysEachKeyOnItsOwnSourceWhileItsKeyIsDown()
    {
        Key a = NewKey("A", KeyCode.A, Tone(440f, 5f)), s = NewKey("S", KeyCode.S, Tone(494f, 5f));
        // Key A's default volume of 0.5 is expected on its source.
        a.m_VolumeDefault = 0.5f;
        Set(Add<TestPiano>("Piano"), "m_Keys", new[] { a, s });
        Play();
        Host.Press(KeyCode.A);
        Frames(10);
        AudioSource sourceA = Get<AudioSource>(a, "m_AudioSource"), sourceS = Get<AudioSource>(s, "m_AudioSource");
        Assert.Equal(Key.KEY_STATE.PRESSED, a.State);
        Assert.True(sourceA.isPlaying);
        Assert.Same(a.m_Audio.onPressClip, sourceA.clip);
        Assert.Equal(0.5f, sourceA.volume);
        Assert.False(sourceS.isPlaying);
        // Pressing S and then releasing A stops only A, as each key plays on its own source.
        Host.Press(KeyCode.S);
        Frames(2);
        Host.Release(KeyCode.A);
        Frames(2);
        Assert.Equal(Key.KEY_STATE.RELEASED, a.State);
        Assert.False(sourceA.isPlaying);
        Assert.True(sourceS.isPlaying);
        Assert.Same(s.m_Audio.onPressClip, sourceS.clip);
    }

    /// <summary>Runs frames until the clock has fired the given beat.</summary>
    private static void UntilBeat(BPMManager clock, int beat)
    {
        // Stops once CurrentBeat passes the given beat.
        while (clock.CurrentBeat <= beat)
            Host.Frame(Dt);
    }

    [Fact]
    public void SoloModeLaysSortedKeysPlaysTouchedOnesAndChangesSetsOnTheBeat()
    {
        // A 30-second tone gives the clock a track long enough for several beats.
        BPMManager clock = Set(Add<BPMManager>("Beat"), "m_Track", Tone(220f, 30f, 1000));
        GameObject prefab = Make("Key", Prefabs, typeof(SoloModeKey));
        // mute is a key with no audio, and it ends up last in the layout.
        Key c = NewKey("C", KeyCode.C, null), a = NewKey("A", KeyCode.A, null), mute = new Key();
        AudioClip[] first = { Tone(440f, 5f), Tone(523f, 5f) }, second = { Tone(494f, 5f), Tone(587f, 5f) };
        SoloModeManager solo = Set(Add<SoloModeManager>("Solo"), "m_KeyObjectPrefab", prefab, "m_KeyDist", 0.5f,
            "m_Keys", new[] { c, mute, a },
            "m_PianoKeySets", new[]
            {
                new SoloModeManager.PianokeySet { clips = first, beatDuration = 2 },
                new SoloModeManager.PianokeySet { clips = second, beatDuration = 1 }
            });
        Play();
        clock.StartTrack();
        UntilBeat(clock, 0);
        Assert.False(solo.gameObject.activeSelf);
        // Keys are laid out as A, C, then the silent key, on a unit circle at angles 0.5, 1.0 and
        // 1.5 radians. Key A, for example, sits at x cos 0.5 ≈ 0.878 and z sin 0.5 ≈ 0.479.
        Key[] order = { a, c, mute };
        for (int i = 0; i < 3; i++)
        {
            Transform key = solo.transform.GetChild(i);
            Assert.Same(order[i], key.GetComponent<SoloModeKey>().key);
            Assert.Equal(Mathf.Cos(0.5f * (i + 1)), key.position.x, 4);
            Assert.Equal(Mathf.Sin(0.5f * (i + 1)), key.position.z, 4);
        }

        // Starting a set hands its clips to the laid-out keys in order: A gets the first clip and
        // C the second.
        solo.StartSoloSet();
        Frames(1);
        Assert.Same(first[0], a.m_Audio.onPressClip);
        Assert.Same(first[1], c.m_Audio.onPressClip);
        var touch = new InteractableObjectEventArgs { interactingObject = Make("Controller", null) };
        VRTK_InteractableObject keyA = solo.transform.GetChild(0).GetComponent<VRTK_InteractableObject>();
        AudioSource sourceA = Get<AudioSource>(a, "m_AudioSource");
        // A touch presses the key. A second touch while it is pressed must leave the clip running,
        // and the next frame turns the key to HELD at volume 0.9.
        keyA.OnInteractableObjectTouched(touch);
        Frames(1);
        // Touched again while pressed: the clip goes on rather than restart.
        keyA.OnInteractableObjectTouched(touch);
        Assert.Equal(Key.KEY_STATE.PRESSED, a.State);
        Assert.True(sourceA.time > 0f);
        Frames(1);
        Assert.Equal(Key.KEY_STATE.HELD, a.State);
        Assert.True(sourceA.isPlaying);
        Assert.Same(first[0], sourceA.clip);
        Assert.Equal(0.9f, sourceA.volume);
        // Untouching stops the source at once.
        keyA.OnInteractableObjectUntouched(touch);
        Assert.False(sourceA.isPlaying);

        // The first set lasts 2 beats and the second 1. The checks show the first set at beat 1,
        // the second at 2, the first again at 3 and the second at 5.
        UntilBeat(clock, 1);
        Assert.Same(first[0], a.m_Audio.onPressClip);
        UntilBeat(clock, 2);
        Assert.Same(second[0], a.m_Audio.onPressClip);
        Assert.Same(second[1], c.m_Audio.onPressClip);
        UntilBeat(clock, 3);
        Assert.Same(first[0], a.m_Audio.onPressClip);
        UntilBeat(clock, 5);
        Assert.Same(second[0], a.m_Audio.onPressClip);
        // Stopping puts the first set's clips back and hides the solo object.
        solo.StopSoloSet();
        Assert.Same(first[0], a.m_Audio.onPressClip);
        Assert.False(solo.gameObject.activeSelf);
    }

    [Fact]
    public void SoloModeEnabledOnStartCyclesItsSetsAndSkipsKeysWithoutAudio()
    {
        BPMManager clock = Set(Add<BPMManager>("Beat"), "m_Track", Tone(220f, 30f, 1000));
        Key a = NewKey("A", KeyCode.A, null);
        AudioClip[] first = { Tone(440f, 1f), Tone(523f, 1f) }, second = { Tone(494f, 1f) };
        // With m_OnStartEnabledManager the solo object stays active after start. The audio-less
        // key listed first takes no clip, so a still gets the first clip.
        SoloModeManager solo = Set(Add<SoloModeManager>("Solo"), "m_OnStartEnabledManager", true,
            "m_KeyObjectPrefab", Make("Key", Prefabs, typeof(SoloModeKey)), "m_Keys", new[] { new Key(), a },
            "m_PianoKeySets", new[] { new SoloModeManager.PianokeySet { clips = first, beatDuration = 1 }, new SoloModeManager.PianokeySet { clips = second, beatDuration = 1 } });
        Play();
        clock.StartTrack();
        UntilBeat(clock, 0);
        Assert.True(solo.gameObject.activeSelf);

        solo.StartSoloSet();
        Assert.Same(first[0], a.m_Audio.onPressClip);
        // With one-beat sets, the second set's clip is in place by beat 1.
        UntilBeat(clock, 1);
        Assert.Same(second[0], a.m_Audio.onPressClip);
    }

    [Fact]
    public void SoloModeWithoutSetsStartsWithoutFreezing()
    {
        // No piano sets are given.
        SoloModeManager solo = Set(Add<SoloModeManager>("Solo"), "m_KeyObjectPrefab", Make("Key", Prefabs, typeof(SoloModeKey)));
        Play();
        Frames(1);

        // StartSoloSet runs on a background thread, so a call that never returns fails the
        // five-second Join instead of hanging the whole run.
        var start = new System.Threading.Thread(solo.StartSoloSet) { IsBackground = true };
        start.Start();
        Assert.True(start.Join(5000));
        Assert.True(solo.gameObject.activeSelf);
    }
}
