/*
 * Builds small scenes with the SceneTest helpers, runs them frame by frame and checks the
 * authoring tools by what they leave behind. The motion graph preview is judged by the notes and
 * lines it spawns and by a label that follows touch events. The streak creator is judged by the
 * points on its LineRenderer, and the keypress recorder by the press and release times it stores.
 * The track nodes are judged by their link lists, window rectangles and which AudioSources play.
 * The track test calls PlayTrack directly with no frame between calls, so when the children start
 * depends only on how many calls are made.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using Xunit;

/// <summary>
/// The authoring tools: motion graph preview, streak curve creator, keypress recorder and the
/// track editing model.
/// </summary>
public class AuthoringTests : SceneTest
{
    /// <summary>
    /// Gives a named graph holding the given points in order; with no points it is empty, as the
    /// "empty" graph in the preview test is.
    /// </summary>
    private static MotionGraphDefinition Graph(string name, params Vector3[] points)
    {
        var graph = ScriptableObject.CreateInstance<MotionGraphDefinition>();
        graph.name = name;
        graph.AddPointsFromArray(points);
        return graph;
    }

    /// <summary>
    /// Makes a TrackNode whose id is what its parents store in m_EnterActivateID or
    /// m_EnterDeactivateID, as ids 1, 2 and 3 in the track test show.
    /// </summary>
    private static TrackNode Node(string name, int id)
    {
        var node = ScriptableObject.CreateInstance<TrackNode>();
        node.Initialize(name, id);
        return node;
    }

    [Fact]
    public void PreviewSpawnsANoteForEachGraphAndNamesItWhileTouched()
    {
        // The scene the preview runs in: a head, a note manager with a fresh TrackHeader, and a
        // GameManager wired to both with splash screens off; nothing here is asserted on.
        var head = Make("Head", null);
        var notes = Add<NoteManagerScript>("Notes");
        notes.trackHeader = ScriptableObject.CreateInstance<TrackHeader>();
        Set(Add<GameManager>("Game"), "m_HeadTransform", head.transform, "m_NoteManager", notes, "m_ShowSplashScreens", false);
        var pulse = Add<PulseNoteMGPreview>("Pulse", Prefabs);
        // The label's upward offset of 0.2 is what puts it at (0, 1.2, 2) once the tap note is
        // touched.
        Set(pulse, "m_NoteRepresentation", pulse.gameObject, "m_TextMesh", Add<TextMesh>("Label", pulse.gameObject),
            "m_TranslateOffset", new Vector3(0f, 0.2f, 0f));
        var streak = Make("Streak", Prefabs, typeof(LineRenderer));
        Vector3[] swipe = { new Vector3(0f, 1f, 1f), new Vector3(1f, 1f, 1f), new Vector3(2f, 1.5f, 1f) };
        // Three graphs with no points, one point and three points; the one-point graph comes back
        // as a pulse note and the three-point one as a line, each named after its graph.
        Set(Add<MotionGraphPreview>("Preview"), "m_PreviewGraphs", new[] { Graph("empty"), Graph("tap", new Vector3(0f, 1f, 2f)), Graph("swipe", swipe) },
            "PulseNote", pulse.gameObject, "StreakNote", streak);
        Play();
        Frames(1);

        // FindObjectOfType returns a single object, and the asserts expect these to be the note
        // made for "tap" and the line made for "swipe".
        PulseNoteMGPreview tap = Object.FindObjectOfType<PulseNoteMGPreview>();
        LineRenderer line = Object.FindObjectOfType<LineRenderer>();
        Assert.Equal("tap", tap.name);
        // Vector3 == accepts a difference under 1e-5, so float rounding in placing the note does
        // not fail the check.
        Assert.True(tap.transform.position == new Vector3(0f, 1f, 2f));
        Assert.Equal("swipe", line.name);
        Assert.Equal(3, line.positionCount);
        // The line keeps the swipe's points in their order, one position per point.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(line.GetPosition(i) == swipe[i]);
        }

        TextMesh label = tap.GetComponentInChildren<TextMesh>();
        // The touch carries a new, empty "Hand" GameObject as the interacting object.
        var touch = new InteractableObjectEventArgs { interactingObject = Make("Hand", null) };
        tap.GetComponent<VRTK_InteractableObject>().OnInteractableObjectTouched(touch);
        // One frame lets the label take the graph's name and move to the note's position plus the
        // offset: (0, 1, 2) + (0, 0.2, 0) = (0, 1.2, 2).
        Frames(1);
        Assert.Equal("tap", label.text);
        Assert.True(label.transform.position == new Vector3(0f, 1.2f, 2f));
        tap.GetComponent<VRTK_InteractableObject>().OnInteractableObjectUntouched(touch);
        // No frame runs after the untouch, so the text must already be empty when
        // OnInteractableObjectUntouched returns.
        Assert.Equal("", label.text);
    }

    [Fact]
    public void StreakCreatorLaysSineCosineAndSpiralOnItsLine()
    {
        // Only StartPos is set on Sine, so its wave is lifted by one: at i = 25, x = 0.25 and the
        // point is (0.25, 1 + 0.5 sin(π/2), 0) = (0.25, 1.5, 0).
        var sine = Set(Add<StreakNodeCreator>("Sine"), "StartPos", new Vector3(0f, 1f, 0f));
        // a quarter turn about z takes (x, y) to (-y, x)
        var cosine = Set(Add<StreakNodeCreator>("Cosine"), "shape", 1, "Rotation", new Vector3(0f, 0f, 90f), "Amplitude", 2f);
        var spiral = Set(Add<StreakNodeCreator>("Spiral"), "shape", 2, "Period", 2f);
        // Every LineRenderer, inactive ones included, gets a Material before Play; the sine line's
        // material is read for its texture offset at the end.
        foreach (LineRenderer line in Root.GetComponentsInChildren<LineRenderer>(true))
        {
            Set(line, "m_Material", new Material());
        }
        Play();
        Frames(1);

        LineRenderer sineLine = sine.GetComponent<LineRenderer>(), cosineLine = cosine.GetComponent<LineRenderer>(), spiralLine = spiral.GetComponent<LineRenderer>();
        // Points are spaced 0.01 apart in x, so 100 or 101 of them cover x from 0 to 0.99 or to 1.
        Assert.InRange(sineLine.positionCount, 100, 101);
        Assert.Equal(sineLine.positionCount, cosineLine.positionCount);
        Assert.Equal(sineLine.positionCount, spiralLine.positionCount);
        for (int i = 0; i < sineLine.positionCount; i++)
        {
            float x = i * 0.01f, turn = 2f * Mathf.PI * x;
            Assert.True(Vector3.Distance(new Vector3(x, 1f + 0.5f * Mathf.Sin(turn), 0f), sineLine.GetPosition(i)) < 1e-4f);
            // Cosine, with amplitude 2, is the wave (x, 2 cos 2πx) turned a quarter turn about z
            // into (-2 cos 2πx, x); at x = 0 the point is (-2, 0, 0).
            Assert.True(Vector3.Distance(new Vector3(-2f * Mathf.Cos(turn), x, 0f), cosineLine.GetPosition(i)) < 1e-4f);
            // The spiral's radius is 0.5 x and its angle makes 2.5 turns per unit of x; at x = 0.2
            // the angle is π and the point is (-0.1, 0, 0).
            Vector3 curl = new Vector3(Mathf.Cos(2.5f * turn), Mathf.Sin(2.5f * turn), 0f) * 0.5f * x;
            Assert.True(Vector3.Distance(curl, spiralLine.GetPosition(i)) < 1e-4f);
        }
        // GetPoints gives the same points the line was given, checked here at index 5.
        Assert.True(sine.GetPoints[5] == sineLine.GetPosition(5));

        // The material's texture scrolls while frames run: after the extra second its x offset
        // reads -0.25, compared to two decimals.
        Seconds(1f);
        Assert.Equal(-0.25f, sineLine.material.GetTextureOffset("_MainTex").x, 2);
    }

    [Fact]
    public void KeypressRecorderKeepsPressAndReleaseTimesOfItsKeys()
    {
        // Only A and S are recordable; D is pressed later to show that other keys are left out.
        var recorder = Set(Add<KeypressRecorder>("Keys"), "m_RecordableKeys", new[] { KeyCode.A, KeyCode.S });
        Play();
        Frames(1);
        // A tap before StartRecording leaves the list empty.
        Tap(KeyCode.A);
        Assert.Empty(Get<List<Keypress>>(recorder, "m_RecordedKeys"));

        // Times count from StartRecording in frames of Dt, and each press or release is seen in
        // the frame after it. A goes down after 9 frames and is seen in the 10th, so 10 Dt. S goes
        // down after 14 and is seen in the 15th. A comes up after 19 and is seen in the 20th. S
        // comes up after 20 and is seen in the 21st.
        recorder.StartRecording();
        Frames(9);
        Host.Press(KeyCode.A);
        Host.Press(KeyCode.D);
        Frames(5);
        Host.Press(KeyCode.S);
        Frames(5);
        Host.Release(KeyCode.A);
        Host.Release(KeyCode.D);
        Frames(1);
        Host.Release(KeyCode.S);
        Frames(1);
        recorder.StopRecording();
        // The tap after StopRecording adds nothing, so the list still holds just A and S.
        Tap(KeyCode.A);

        List<Keypress> keys = Get<List<Keypress>>(recorder, "m_RecordedKeys");
        Assert.Equal(new[] { KeyCode.A, KeyCode.S }, keys.ConvertAll(k => k.code));
        Assert.Equal(10 * Dt, keys[0].time.start, 4);
        Assert.Equal(20 * Dt, keys[0].time.end, 4);
        Assert.Equal(15 * Dt, keys[1].time.start, 4);
        Assert.Equal(21 * Dt, keys[1].time.end, 4);
        // keys is the list fetched before ClearRecording and it is empty afterwards, so the
        // recorder clears its list in place rather than swapping in a new one.
        recorder.ClearRecording();
        Assert.Empty(keys);
    }

    [Fact]
    public void TrackNodesLinkLayOutAndPreviewPlay()
    {
        // Initialize names the header; a fresh header has a 150 by 150 window, and a fresh node
        // has four vocolox clip slots and four null AudioClips.
        var header = ScriptableObject.CreateInstance<TrackHeader>();
        header.Initialize("Song", 0);
        TrackNode root = Node("Root", 0), left = Node("Left", 1), right = Node("Right", 2), missed = Node("Missed", 3);
        header.m_Nodes.AddRange(new[] { root, left, right, missed });
        Assert.Equal("Song", header.name);
        Assert.Equal(new Vector2(150f, 150f), header.rectWindow.size);
        Assert.Equal(4, root.m_vocoloxClips.Count);
        Assert.Equal(new AudioClip[4], root.m_audioClips);

        // Adding left twice keeps one link and counts one parent. The id lists mirror the links: 1
        // and 2 under activate, 3 under deactivate.
        root.AddActivate(left);
        root.AddActivate(right);
        root.AddActivate(left);
        root.AddDeactivate(missed);
        // Leaf gives left a child, so the layout has a second level below it.
        left.AddActivate(Node("Leaf", 4));
        Assert.Equal(new[] { left, right }, root.m_ChildrenActivate);
        Assert.Equal(new[] { 1, 2 }, root.m_EnterActivateID);
        Assert.Equal(new[] { 3 }, root.m_EnterDeactivateID);
        Assert.Equal(1, left.m_numParents);
        Assert.Equal(new[] { root }, left.m_ParentNodes);

        // two leaves one wide with a gap of five between them
        Assert.Equal(7f, root.GetWidth());
        // AlignChildren puts each child 51 below its parent, so left and right sit at 0 + 51 and
        // Leaf at left's position plus 51. It also keeps left's window clear of right's.
        root.rectWindow.position = new Vector2(100f, 0f);
        root.AlignChildren();
        Assert.Equal(51f, left.rectWindow.position.y);
        Assert.Equal(51f, right.rectWindow.position.y);
        Assert.True(left.rectWindow.max.x <= right.rectWindow.position.x);
        Assert.Equal(left.rectWindow.position + new Vector2(0f, 51f), left.m_ChildrenActivate[0].rectWindow.position);

        // Every node gets its own AudioSource on one speaker object, the same song in clip slot 3
        // and a beat duration of 1; only left is told to play its clip.
        var speaker = Make("Speaker", null);
        AudioClip song = Tone(440f, 2f);
        foreach (TrackNode node in header.m_Nodes)
        {
            node.m_SourcePlayer = speaker.AddComponent<AudioSource>();
            node.m_audioClips[3] = song;
            node.m_beatDuration = 1;
        }
        left.m_PlayMyClip = true;
        Play();
        // missed is already playing when the track starts, so its silence after the calls shows
        // that the deactivate link stopped it.
        missed.m_SourcePlayer.clip = song;
        missed.m_SourcePlayer.Play();
        // at 120 BPM the children wait one beat of half a second
        for (int i = 0; i < 30; i++)
        {
            root.PlayTrack(120);
        }
        Assert.True(root.m_SourcePlayer.isPlaying && root.m_SourcePlayer.loop);
        Assert.Same(song, root.m_SourcePlayer.clip);
        Assert.False(missed.m_SourcePlayer.isPlaying);
        Assert.False(left.m_SourcePlayer.isPlaying);
        root.PlayTrack(120);
        Assert.True(left.m_SourcePlayer.isPlaying);
        Assert.False(right.m_SourcePlayer.isPlaying);

        // StopPlay silences root, and after ResetPlay a single PlayTrack starts it again.
        root.StopPlay();
        Assert.False(root.m_SourcePlayer.isPlaying);
        root.ResetPlay();
        root.PlayTrack(120);
        Assert.True(root.m_SourcePlayer.isPlaying);

        // ChangeIDIfExists rewrites matching ids in root's lists, 1 to 7 and 3 to 8; left.id is
        // set to match by hand.
        root.ChangeIDIfExists(1, 7);
        root.ChangeIDIfExists(3, 8);
        left.id = 7;
        Assert.Equal(new[] { 7, 2 }, root.m_EnterActivateID);
        Assert.Equal(new[] { 8 }, root.m_EnterDeactivateID);
        // Removing left a second time, and removing root from right, where root was never a child,
        // change none of the asserted lists or counts; right keeps its one parent.
        root.RemoveActivate(left);
        root.RemoveActivate(left);
        right.RemoveActivate(root);
        root.RemoveDeactivate(missed);
        Assert.Equal(new[] { right }, root.m_ChildrenActivate);
        Assert.Equal(new[] { 2 }, root.m_EnterActivateID);
        Assert.Empty(root.m_ChildrenDeactivate);
        Assert.Equal(0, left.m_numParents);
        Assert.Empty(left.m_ParentNodes);
        Assert.Equal(1, right.m_numParents);
    }
}
