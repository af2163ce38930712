/*
 * Runs the game's full scene, built by GameScene.Build, and checks how a track plays out: splash
 * screens, note spawning and linking, clips on speakers, firefly swarms, tag effects and credits.
 * GameSceneTest builds a fresh scene in its constructor, so each test can edit track nodes or game
 * fields before calling Begin or activating Scene.Root itself. Tests then tap G to complete the
 * active note and step time by seconds, or by beats of the scene's clock through UntilBeat. Notes
 * and speakers are read back by child index under their parents, in track order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests on the game's own scene, as the start (player/) builds it.
/// </summary>
public abstract class GameSceneTest : SceneTest
{
    protected readonly GameScene Scene;

    protected GameSceneTest()
    {
        // Each test gets its own scene, which stays idle until Scene.Root is activated.
        Scene = GameScene.Build();
    }

    /// <summary>Starts the scene without splash screens, so the notes spawn on the first frame.</summary>
    protected void Begin()
    {
        Set(Scene.Game, "m_ShowSplashScreens", false);
        Scene.Root.SetActive(true);
        // Two frames let the game start and spawn the notes before a test looks at them.
        Frames(2);
    }

    protected BaseNoteScript Note(int index)
    {
        return Scene.Notes.transform.GetChild(index).GetComponent<BaseNoteScript>();
    }

    protected AudioSource Speaker(int index)
    {
        return Scene.Speakers.transform.GetChild(index).GetComponent<AudioSource>();
    }

    protected VocoloxClip Clip(int node, TrackNode.NodeAudioType type)
    {
        // Casting the audio type gives the slot in m_vocoloxClips, and the first clip of that
        // slot's list is returned.
        return Scene.Track.m_Nodes[node].m_vocoloxClips[(int)type].vList[0];
    }

    protected static NoteState State(BaseNoteScript note)
    {
        return Get<NoteState>(note, "state");
    }

    /// <summary>The visual state of a PulseNode or StreakNode.</summary>
    protected static string Shown(Component node)
    {
        return Get<object>(node, "state").ToString();
    }

    /// <summary>Runs frames until the clock has fired the given beat.</summary>
    protected void UntilBeat(int beat)
    {
        // Steps one Dt frame at a time and stops once CurrentBeat passes the given beat, so
        // UntilBeat(2) returns with CurrentBeat at 3 or more.
        while (Scene.Beat.CurrentBeat <= beat)
            Host.Frame(Dt);
    }
}

public class GameFlowTests : GameSceneTest
{
    private const TrackNode.NodeAudioType Activate = TrackNode.NodeAudioType.ACTIVATE;
    private const TrackNode.NodeAudioType Complete = TrackNode.NodeAudioType.COMPLETE;

    [Fact]
    public void SplashScreensFadeTheLogosInAndOutThenTheTrackStarts()
    {
        // Children 1 and 2 of the credits' parent are the two logos.
        Material first = Scene.Credits.transform.parent.GetChild(1).GetComponent<Renderer>().material;
        Material second = Scene.Credits.transform.parent.GetChild(2).GetComponent<Renderer>().material;
        Scene.Root.SetActive(true);
        // One second of warm-up, then each logo: fade in 0.5 s, stay 1 s, fade out 0.5 s, pause 0.25 s.
        Seconds(1.3f);
        // By that schedule the first logo fades in from 1.0 to 1.5 s, so 1.3 s falls mid-fade and
        // 1.8 s in its stay.
        Assert.InRange(first.color.a, 0.1f, 0.9f);
        Seconds(0.5f);
        Assert.Equal(Color.white, first.color);
        Assert.Equal(0f, second.color.a);
        Assert.Equal(0, Scene.Notes.transform.childCount);
        // At 5.8 s both logos are done, since the second ends its fade-out at 5.25 s and its pause
        // at 5.5 s, and the five notes exist.
        Seconds(4f);
        Assert.Equal(0f, first.color.a);
        Assert.Equal(0f, second.color.a);
        Assert.Equal(5, Scene.Notes.transform.childCount);
    }

    [Fact]
    public void TrackNodesBecomeLinkedNotesAtOnceWithoutSplashScreens()
    {
        TrackNode node = Scene.Track.m_Nodes[1];
        // Nodes 2 and 3 both become placeholders named NULL NOTE: node 2 with no motion graph,
        // node 3 with a graph that has no points. Only node 2's case is checked in the log.
        Scene.Track.m_Nodes[2].m_MotionGraph = null;
        Scene.Track.m_Nodes[3].m_MotionGraph.points.Clear();
        string log = Logged(Begin);
        Assert.Contains("Missing motion graph for node: Note2", log);
        Assert.Equal(new[] { "NULL NOTE", "Note4" }, new[] { Note(3).name, Note(4).name });
        // Only the first note is active after spawning; the rest wait to be activated.
        Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(0, 5).Select(i => Note(i).gameObject.activeSelf));
        BaseNoteScript first = Note(0), streak = Note(1), placeholder = Note(2);
        Assert.IsType<PulseNoteScript>(first);
        Assert.Equal(Scene.Track.m_Nodes[0].m_MotionGraph.points[0].point, first.transform.position);
        Assert.True(first.m_StartsTrack);
        Assert.IsType<StreakNoteScript>(streak);
        Assert.Equal(node.m_MotionGraph, streak.GetComponent<StreakNode>().mgd);
        Assert.Equal(new[] { Clip(1, Activate) }, streak.VocoloxClipsOnActivate);
        Assert.Equal(new[] { Clip(1, Complete) }, streak.VocoloxClipsOnComplete);
        // The streak takes its name, tag, speaker, sync type and start flag from node 1.
        Assert.Equal(new object[] { "Note1", "bright", Scene.SpeakerNames[1], SYNC_TYPE.FIRST_BEAT, false },
            new object[] { streak.name, streak.m_AtmosTag, streak.instrument, streak.SyncType, streak.m_StartsTrack });
        Assert.Equal("NULL NOTE", placeholder.name);
        Assert.IsType<PulseNoteScript>(placeholder);
        // Each note activates the next one. The streak also deactivates the first note and records
        // it as its parent activator.
        Assert.Equal(new[] { streak }, Get<BaseNoteScript[]>(first, "notesToActivate"));
        Assert.Equal(new[] { placeholder }, Get<BaseNoteScript[]>(streak, "notesToActivate"));
        Assert.Equal(new[] { first }, Get<BaseNoteScript[]>(streak, "notesToDeactivate"));
        Assert.Equal(first, Get<BaseNoteScript>(streak, "m_ParentActivatorNote"));
    }

    [Fact]
    public void CompletedNotesPlayTheirClipsOnTheirSpeakersAndMoveOnTheirSyncBeat()
    {
        // A ten-second clip on node 0 lasts long enough to see when it is stopped. Node 1's
        // activate clips are removed, and node 2's activate clip names a speaker that does not
        // exist.
        Clip(0, Complete).audioClip = Tone(330f, 10f);
        Scene.Track.m_Nodes[1].m_vocoloxClips[(int)Activate].vList.Clear();
        VocoloxClip synced = Clip(1, Complete);
        synced.synchType = SYNC_TYPE.FOURTH_BEAT;
        SpeakerEnumerationDefinition missing = ScriptableObject.CreateInstance<SpeakerEnumerationDefinition>();
        missing.name = "Missing";
        Clip(2, Activate).speaker = missing;
        Begin();
        // The beat track is silent until the first note completes.
        Assert.False(Scene.Beat.GetComponent<AudioSource>().isPlaying);
        Host.Press(KeyCode.G);
        Host.Frame(Dt);
        // The NONE clip plays at once, and the first note starts the track.
        Assert.Equal(Clip(0, Complete).audioClip, Speaker(0).clip);
        Assert.True(Speaker(0).isPlaying);
        Assert.True(Scene.Beat.GetComponent<AudioSource>().isPlaying);
        // The next note appears only on the frame after G is released.
        Assert.False(Note(1).gameObject.activeSelf);
        Host.Release(KeyCode.G);
        Host.Frame(Dt);
        Assert.True(Note(1).gameObject.activeSelf);
        Tap(KeyCode.G);
        UntilBeat(2);
        // The FOURTH_BEAT clip has not started when UntilBeat(2) returns, and it has started by
        // the return of UntilBeat(3).
        Assert.NotEqual(synced.audioClip, Speaker(1).clip);
        UntilBeat(3);
        Assert.Equal(synced.audioClip, Speaker(1).clip);
        Assert.True(Speaker(1).isPlaying);
        // The second note waits for its FIRST_BEAT sync, beat 4.
        Assert.False(Note(2).gameObject.activeSelf);
        Assert.True(Speaker(0).isPlaying);
        // During beat 4 the next note activates, the first note goes inactive and its clip on
        // speaker 0 stops, and the unknown speaker is only logged.
        string log = Logged(() => UntilBeat(4));
        Assert.True(Note(2).gameObject.activeSelf);
        Assert.Equal(NoteState.Inactive, State(Note(0)));
        Assert.False(Speaker(0).isPlaying);
        Assert.Contains("Note2: no speaker Missing", log);
        Assert.Equal(synced.audioClip, Speaker(1).clip);
        Assert.True(Speaker(1).isPlaying);
    }

    [Fact]
    public void FirefliesDriftOutSlowingDownUntilTheNoteMovesThenFlockAgain()
    {
        Scene.Track.m_Nodes[1].m_SyncType = SYNC_TYPE.SECOND_BAR;
        // Node 1 syncs to the second bar, and the firefly climb lasts 0.5 s at a fixed speed of 1.
        Set(Scene.Game, "m_FFUpTimeMax", 0.5f, "m_FFUpTimeSpeedMin", 1f, "m_FFUpTimeSpeedMax", 1f);
        Begin();
        Tap(KeyCode.G);
        List<SwarmBehaviour> flock = SwarmBehaviour.GetSwarmEntities("flock");
        // Eleven fireflies exist before any note is completed. Completing note 1 appends five
        // more, which stay disabled while they drift.
        Assert.Equal(11, flock.Count);
        // At beat 1 the next second bar is 7 beats away: 0.5 s out at full speed, then 3 s slowing.
        Tap(KeyCode.G);
        SwarmBehaviour[] flies = flock.Skip(11).ToArray();
        Assert.Equal(5, flies.Length);
        Assert.All(flies, f => Assert.False(f.enabled));
        UntilBeat(2);
        Assert.Equal(5 * Scene.Beat.SecondsPerBeat, Note(1).GetWaitTimeToPlay());
        Seconds(1.6f);
        Vector3 before = flies[0].transform.position;
        Frames(1);
        // After 1.6 s more the new flies are past their full-speed climb and slowing, at 0.2 to
        // 0.5 units per second, and are still away from the note.
        Assert.InRange((flies[0].transform.position - before).magnitude / Dt, 0.2f, 0.5f);
        Assert.True(Vector3.Distance(before, Note(1).transform.position) > 0.5f);
        Assert.All(flies, f => Assert.False(f.enabled));
        // Once note 1 moves, the new flies are enabled and flock again.
        Seconds(1.1f);
        Assert.All(flies, f => Assert.True(f.enabled));
    }

    [Fact]
    public void SwarmFollowsTheActiveNoteAndScattersOnTheMoodBreaker()
    {
        Begin();
        // The manager's anchor list and each fly's anchor follow the active note, and after the
        // first completion the swarm speed is 1.
        List<Transform> anchors = Get<List<Transform>>(SwarmManager.instance, "m_ActiveAnchors");
        List<SwarmBehaviour> flock = SwarmBehaviour.GetSwarmEntities("flock");
        Assert.Equal(new[] { Note(0).transform }, anchors);
        Assert.All(flock, f => Assert.Equal(Note(0).transform, Get<Transform>(f, "m_AnchorTransform")));
        Tap(KeyCode.G);
        Assert.Equal(new[] { Note(1).transform }, anchors);
        Assert.All(flock, f => Assert.Equal(Note(1).transform, Get<Transform>(f, "m_AnchorTransform")));
        Assert.All(flock, f => Assert.Equal(1f, f.Speed));
        Tap(KeyCode.G);
        // By beat 4 the flock, now 16 strong, has anchor ratio 1 and speed 3.
        UntilBeat(4);
        Assert.Equal(new[] { Note(2).transform }, anchors);
        Assert.Equal(16, flock.Count);
        Assert.All(flock, f => Assert.Equal((1f, 3f), (f.AnchorSwarmRatio, f.Speed)));
    }

    [Fact]
    public void CompletedNoteTagsRecolourTheSceneAndToggleSoloMode()
    {
        // Tag "solo" on node 1 shows the solo object by beat 4, and "unsolo" on node 2 hides it by
        // beat 8.
        Scene.Track.m_Nodes[1].m_Tag = "solo";
        Scene.Track.m_Nodes[2].m_Tag = "unsolo";
        Begin();
        Material fly = SwarmBehaviour.GetSwarmEntities("flock")[0].GetComponent<Renderer>().material;
        LineRenderer band = UnityEngine.Object.FindObjectOfType<SpectrumVisualizer>().transform.GetChild(0).GetComponent<LineRenderer>();
        // Recolours keep each item's own alpha. The flies take the mood rgb, and the spectrum band
        // takes half of it. Note effects use (0,1,1), halved for the inactive-firefly particles.
        Color mood = new Color(0.2f, 0.3f, 1f, fly.color.a), spectrum = new Color(0.2f, 0.3f, 1f) * 0.5f, note = new Color(0f, 1f, 1f);
        spectrum.a = band.startColor.a;
        ParticleSystem inactiveFireflies = Note(2).GetComponentInChildren<PulseNode>(true).transform.GetChild(1).GetComponent<ParticleSystem>();
        Assert.False(Scene.Solo.gameObject.activeSelf);
        Tap(KeyCode.G);
        Assert.Equal(mood, fly.color);
        Assert.Equal(spectrum, band.startColor);
        Assert.Equal(note * 0.5f, inactiveFireflies.main.startColor.color);
        Assert.Equal(note, Note(1).GetComponent<LineRenderer>().endColor);
        Tap(KeyCode.G);
        UntilBeat(4);
        Assert.True(Scene.Solo.gameObject.activeSelf);
        Tap(KeyCode.G);
        UntilBeat(8);
        Assert.False(Scene.Solo.gameObject.activeSelf);
    }

    [Fact]
    public void CreditsFadeInAndOutOnceTheEndingNotesAudioIsOver()
    {
        // Node 1 is tagged end and gets a three-second completion clip, and node 2 has no activate
        // clip to follow it.
        Scene.Track.m_Nodes[1].m_Tag = "end";
        Clip(1, Complete).audioClip = Tone(330f, 3f);
        Scene.Track.m_Nodes[2].m_vocoloxClips[(int)Activate].vList.Clear();
        Begin();
        Tap(KeyCode.G);
        // The ending note's activate clip is over on Speaker0 when its completion clip plays on Speaker1.
        Seconds(0.6f);
        Assert.False(Speaker(0).isPlaying);
        Tap(KeyCode.G);
        // 3 s of audio, 1 s of warm-up, 3 s of fade in, 5 s of stay, 3 s of fade out.
        Seconds(3.5f);
        Assert.Equal(0f, Scene.Credits.material.color.a);
        Seconds(3.7f);
        Assert.Equal(Color.white, Scene.Credits.material.color);
        Seconds(8.2f);
        Assert.Equal(0f, Scene.Credits.material.color.a);
    }
}
