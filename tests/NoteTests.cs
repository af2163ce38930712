using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRTK;
using Xunit;

public class NoteTests : GameSceneTest
{
    [Fact]
    public void UsedPulseNoteShowsSpawnHoverActivationAndDeath()
    {
        Begin();
        BaseNoteScript note = Note(0);
        PulseNode node = note.GetComponentInChildren<PulseNode>();
        ParticleSystem core = node.transform.GetChild(0).GetComponent<ParticleSystem>();
        GameObject fireflies = node.transform.GetChild(1).gameObject, wind = node.transform.GetChild(2).gameObject;
        Assert.True(wind.activeSelf);
        Assert.Equal(10f, wind.GetComponent<WindZone>().windMain);
        Seconds(2.1f);
        Assert.False(wind.activeSelf);
        Assert.Equal(new Color(22, 22, 22, 0.1f), core.main.startColor.color);
        VRTK_InteractableObject inter = note.GetComponent<VRTK_InteractableObject>();
        var hand = new InteractableObjectEventArgs { interactingObject = Scene.Right.gameObject };
        inter.OnInteractableObjectTouched(hand);
        // Hovering doubles the core alpha from 0.1 to 0.2; un-hovering returns it to SPAWN.
        Assert.Equal((NoteState.Hovered, "HOVER", 0.2f), (State(note), Shown(node), core.main.startColor.color.a));
        inter.OnInteractableObjectUntouched(hand);
        Assert.Equal((NoteState.Active, "SPAWN", 0.1f), (State(note), Shown(node), core.main.startColor.color.a));
        inter.OnInteractableObjectTouched(hand);
        inter.OnInteractableObjectUsed(hand);
        Frames(2);
        Assert.Equal((NoteState.Faded, "ACTIVATED", 1f), (State(note), Shown(node), core.main.startColor.color.a));
        Assert.True(fireflies.activeSelf);
        // Once activated, the collider is turned off so the note cannot be hit again.
        Assert.False(note.GetComponent<SphereCollider>().enabled);
        Assert.True(Scene.Beat.GetComponent<AudioSource>().isPlaying);
        // The next note, once completed, deactivates this one on beat 4.
        Tap(KeyCode.G);
        UntilBeat(4);
        // The deactivation is seen one frame after the beat.
        Frames(1);
        Assert.Equal("DED", Shown(node));
        Seconds(2.1f);
        Assert.Equal(0f, core.main.startColor.color.a);
    }

    [Fact]
    public void PulseNoteCompletedByHoldingTheTriggerInsideGrowsTheTipMeanwhile()
    {
        ControllerLight light = Scene.Right.GetComponentInChildren<ControllerLight>(true);
        Begin();
        BaseNoteScript note = Note(0);
        Collider tipCollider = light.GetComponent<Collider>(), noteCollider = note.GetComponent<Collider>();
        Transform tip = light.transform.GetChild(1), torus = light.transform.GetChild(2);
        // SendMessage bypasses the physics step, so both sides of the contact are told by hand.
        light.gameObject.SendMessage("OnTriggerEnter", noteCollider);
        note.gameObject.SendMessage("OnTriggerEnter", tipCollider);
        Assert.Equal(NoteState.Hovered, State(note));
        Seconds(0.6f);
        Assert.Equal(new Vector3(2f, 2f, 2f), tip.localScale);
        Assert.True(Vector3.Distance(note.transform.position, torus.position) < 1e-4f);
        // Staying inside without the trigger only hovers; the trigger must be clicked while
        // inside.
        note.gameObject.SendMessage("OnTriggerStay", tipCollider);
        Assert.Equal(NoteState.Hovered, State(note));
        Scene.Right.triggerClicked = true;
        note.gameObject.SendMessage("OnTriggerStay", tipCollider);
        Assert.Equal(NoteState.Faded, State(note));
        Assert.False(noteCollider.enabled);
        Seconds(0.6f);
        Assert.Equal(Vector3.one, tip.localScale);
        Assert.True(Scene.Beat.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void InactivePulseNoteIsNeitherHoveredNorCompletedByTheControllerLight()
    {
        Scene.Track.m_Nodes[0].m_InteractType = OnSuccess.Inactive;
        Begin();
        BaseNoteScript note = Note(0);
        Tap(KeyCode.G);
        Collider tip = Scene.Right.GetComponentInChildren<ControllerLight>().GetComponent<Collider>();
        note.gameObject.SendMessage("OnTriggerEnter", tip);
        Assert.Equal(NoteState.Inactive, State(note));
        Scene.Right.triggerClicked = true;
        note.gameObject.SendMessage("OnTriggerStay", tip);
        note.gameObject.SendMessage("OnTriggerExit", tip);
        Frames(1);
        Assert.Equal(NoteState.Inactive, State(note));
        // Only the G press spawned fireflies: six of the flock and five of the note.
        Assert.Equal(11, SwarmBehaviour.GetSwarmEntities("flock").Count);
    }

    private static MotionGraphDefinition Path(params Vector3[] points)
    {
        MotionGraphDefinition graph = ScriptableObject.CreateInstance<MotionGraphDefinition>();
        graph.AddPointsFromArray(points);
        return graph;
    }

    [Fact]
    public void StreakNoteIsCompletedByPassingItsRingsInOrder()
    {
        // Points on a ray from the origin stay evenly spaced when pushed outward.
        Scene.Track.m_Nodes[0].m_MotionGraph = Path(new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), new Vector3(4, 0, 0));
        Scene.Track.m_Nodes[1].m_MotionGraph = Path(new Vector3(0, 1, 0), new Vector3(0, 2, 0));
        Begin();
        StreakNoteScript note = (StreakNoteScript)Note(0);
        StreakNode node = note.GetComponent<StreakNode>();
        GameObject streak = note.transform.GetChild(0).gameObject;
        Assert.Equal(new[] { note.transform }, Get<List<Transform>>(SwarmManager.instance, "m_ActiveAnchors"));
        // Distances are normalized arc length: four evenly spaced points give 0, 1/3, 2/3 and 1.
        Assert.Equal(new[] { 0, 0.333, 0.667, 1 }, Get<float[]>(node, "DistanceArray").Select(d => Math.Round(d, 3)));
        Seconds(2.5f);
        LineRenderer line = note.GetComponent<LineRenderer>();
        InteractableTorusScript[] rings = Get<GameObject>(note, "interactables_cont").GetComponentsInChildren<InteractableTorusScript>();
        Assert.Equal(4, line.positionCount);
        Assert.Equal(4, rings.Length);
        // scaleValue is the ring's 1-based index into the line's points.
        Assert.All(rings, r => Assert.True(Vector3.Distance(line.GetPosition(r.scaleValue - 1), r.transform.position) < 1e-4f));
        Collider tip = Scene.Right.GetComponentInChildren<ControllerLight>().GetComponent<Collider>();
        // Entering the last ring out of order leaves the counter at 1.
        rings[3].gameObject.SendMessage("OnTriggerEnter", tip);
        Assert.Equal(1, note.currentTorusToScale);
        rings[0].gameObject.SendMessage("OnTriggerEnter", tip);
        Assert.Equal((NoteState.Hovered, "HOVER", true), (note.GetCurrentState(), Shown(node), streak.activeSelf));
        for (int i = 1; i < 4; i++)
            rings[i].gameObject.SendMessage("OnTriggerEnter", tip);
        Frames(4);
        Assert.Equal("ACTIVATED", Shown(node));
        Assert.All(rings, r => Assert.False(r.gameObject.activeSelf));
        Assert.True(Scene.Beat.GetComponent<AudioSource>().isPlaying);
        // The track moved on to a streak of two points.
        Assert.Equal(new[] { 0f, 1f }, Get<float[]>(Note(1).GetComponent<StreakNode>(), "DistanceArray"));
    }

    [Fact]
    public void DeactivatedStreakDiesThenPlaysItsDeactivateClips()
    {
        TrackNode first = Scene.Track.m_Nodes[0], second = Scene.Track.m_Nodes[1];
        (first.m_MotionGraph, second.m_MotionGraph) = (second.m_MotionGraph, first.m_MotionGraph);
        VocoloxClip farewell = ScriptableObject.CreateInstance<VocoloxClip>();
        farewell.audioClip = Tone(440f, 1f);
        farewell.speaker = Scene.SpeakerNames[0];
        first.m_vocoloxClips[(int)TrackNode.NodeAudioType.DEACTIVATE].vList.Add(farewell);
        Begin();
        BaseNoteScript note = Note(0);
        StreakNode node = note.GetComponent<StreakNode>();
        GameObject streak = note.transform.GetChild(0).gameObject;
        Seconds(2.5f);
        // D un-hovers: the streak effect goes off.
        Tap(KeyCode.D);
        Assert.False(streak.activeSelf);
        Tap(KeyCode.G);
        Tap(KeyCode.G);
        UntilBeat(4);
        Frames(1);
        // On dying, the streak effect turns back on.
        Assert.Equal(("DED", true), (Shown(node), streak.activeSelf));
        Seconds(0.5f);
        Assert.Equal(1, note.GetComponent<LineRenderer>().positionCount);
        Tap(KeyCode.D);
        Assert.True(streak.activeSelf);
        // The note disables itself within 5.5 s, and only then do its deactivate clips play.
        Seconds(5.5f);
        Assert.False(note.gameObject.activeSelf);
        Assert.Equal(farewell.audioClip, Speaker(0).clip);
        Assert.True(Speaker(0).isPlaying);
    }

    [Fact]
    public void ParentRelativeSyncCountsFromTheParentsMoveAndInactiveNotesEndInactive()
    {
        Scene.Track.m_Nodes[1].m_SyncType = SYNC_TYPE.TWO_BARS_AFTER_PARENT;
        Scene.Track.m_Nodes[1].m_InteractType = OnSuccess.Inactive;
        Clip(2, TrackNode.NodeAudioType.ACTIVATE).synchType = SYNC_TYPE.TWO_BARS_AFTER_PARENT;
        Begin();
        Tap(KeyCode.G);
        UntilBeat(0);
        // The parent moved on beat 0, so TWO_BARS_AFTER_PARENT brings the next note at beat 8.
        Assert.Equal(0, Note(0).ActivatedBeatCount);
        Tap(KeyCode.G);
        // An Inactive interact type leaves the note Inactive once it is completed.
        Assert.Equal(NoteState.Inactive, State(Note(1)));
        UntilBeat(7);
        Assert.False(Note(2).gameObject.activeSelf);
        UntilBeat(8);
        Assert.True(Note(2).gameObject.activeSelf);
        Assert.Equal(8, Note(1).ActivatedBeatCount);
        // The third note's activate clip counts two bars from its parent's move on beat 8.
        Assert.NotEqual(Clip(2, TrackNode.NodeAudioType.ACTIVATE).audioClip, Speaker(1).clip);
        UntilBeat(16);
        // Counted from the parent's move on beat 8, the clip is due two bars later, on beat 16.
        Assert.Equal(Clip(2, TrackNode.NodeAudioType.ACTIVATE).audioClip, Speaker(1).clip);
    }

    [Fact]
    public void SwarmSharesItselfOutOverTheActiveNotesWithTheRemainderOnTheLast()
    {
        // The first note now activates two notes at once.
        Scene.Track.m_Nodes[0].AddActivate(Scene.Track.m_Nodes[2]);
        Begin();
        Tap(KeyCode.G);
        UntilBeat(0);
        List<SwarmBehaviour> flock = SwarmBehaviour.GetSwarmEntities("flock");
        Assert.Equal(11, flock.Count);
        // 11 flies over two notes is 5 each with 1 left over, which goes to the last note.
        Assert.Equal(new[] { 5, 6 }, new[] { Note(1), Note(2) }.Select(n => flock.Count(f => Get<Transform>(f, "m_AnchorTransform") == n.transform)));
    }
}
