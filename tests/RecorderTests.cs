using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using VRTK;
using Xunit;

/// <summary>
/// The motion recorder of the authoring scene, which saves into a temporary project folder, and
/// the light pulser.
/// </summary>
public class RecorderTests : SceneTest, IDisposable
{
    private readonly string m_WorkingDirectory = Directory.GetCurrentDirectory();
    private readonly string m_Project = Directory.CreateTempSubdirectory("recorder").FullName;
    private VRTK_ControllerEvents m_Left;
    private VRTK_ControllerEvents m_Right;

    public RecorderTests()
    {
        // The recorder writes to a relative path, so the working directory is moved into the
        // temporary project; it is process-wide and is put back in Dispose.
        Directory.SetCurrentDirectory(m_Project);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(m_WorkingDirectory);
        // Deleted recursively, along with any recordings saved during the test.
        Directory.Delete(m_Project, true);
    }

    /// <summary>The authoring scene: the game manager with both controllers, and the recorder.</summary>
    private MotionRecorder Scene(bool recording)
    {
        m_Left = Add<VRTK_ControllerEvents>("Left");
        m_Right = Add<VRTK_ControllerEvents>("Right");
        var notes = Add<NoteManagerScript>("Notes");
        notes.trackHeader = ScriptableObject.CreateInstance<TrackHeader>();
        Set(Add<GameManager>("Game"), "m_LeftController", m_Left.transform, "m_RightController", m_Right.transform,
            "m_NoteManager", notes, "m_ShowSplashScreens", false, "m_ShowedSplashScreens", true);
        return Set(Add<MotionRecorder>("Recorder"), "m_LeftController", m_Left, "m_RightController", m_Right,
            "pulseNoteGhost", Make("Ghost", Prefabs), "m_IsRecording", recording, "m_RecordRate", 0.05f, "m_mindist", 0.01f);
    }

    private void PulseGesture(Vector3 at)
    {
        m_Left.triggerAxis = 1f;
        Frames(1);
        m_Left.transform.position = at;
        Frames(1);
        m_Left.triggerAxis = 0f;
        Frames(1);
    }

    private void StreakGesture(int frames)
    {
        m_Right.triggerAxis = 1f;
        for (int i = 0; i < frames; i++)
        {
            Frames(1);
            m_Right.transform.position += new Vector3(0.02f, 0f, 0f);
        }
        m_Right.triggerAxis = 0f;
        Frames(1);
    }

    private static MotionGraphDefinition Saved(string name)
    {
        return JsonUtility.FromJson<MotionGraphDefinition>(File.ReadAllText(Path.Combine("Assets/Resources/recordings", name + ".asset")));
    }

    private static void StampedNow(string stamp)
    {
        DateTime when = DateTime.ParseExact(stamp, "ddMMyyyy HHmmss", CultureInfo.InvariantCulture);
        // Sixty seconds of slack, as the stamp holds whole seconds taken during the test.
        Assert.True(Math.Abs((DateTime.Now - when).TotalSeconds) < 60, stamp);
    }

    [Fact]
    public void PulseAndStreakGesturesAreSavedAsStampedAssets()
    {
        MotionRecorder recorder = Scene(true);
        Play();
        Frames(1);

        PulseGesture(new Vector3(1f, 2f, 0f));
        string[] files = Directory.GetFiles("Assets/Resources/recordings");
        Assert.Single(files);
        MotionGraphDefinition pulse = Saved(Path.GetFileNameWithoutExtension(files[0]));
        // Without a chosen stamp type, the stamp comes before the default name.
        Assert.Equal(pulse.recordingTimeStamp + "motion_graph_", Path.GetFileNameWithoutExtension(files[0]));
        StampedNow(pulse.recordingTimeStamp);
        Assert.True(pulse.IsPulseNote());
        Assert.True(pulse.points[0].point == new Vector3(1f, 2f, 0f));

        Set(recorder, "m_TimestampType", MotionRecorder.TIMESTAMP_TYPE.POSTFIX, "m_RecordingName", "swipe_");
        StreakGesture(30);
        string streakFile = Path.GetFileNameWithoutExtension(Array.Find(Directory.GetFiles("Assets/Resources/recordings"), f => f.Contains("swipe_")));
        MotionGraphDefinition streak = Saved(streakFile);
        Assert.Equal("swipe_" + streak.recordingTimeStamp, streakFile);
        StampedNow(streak.recordingTimeStamp);
        // 30 frames of half a second, one snapshot at most every 0.05 s
        Assert.InRange(streak.points.Count, 8, 10);
        Assert.Equal(0f, streak.points[0].frameTime);
        LineRenderer line = UnityEngine.Object.FindObjectOfType<LineRenderer>();
        Assert.Equal(streak.points.Count, line.positionCount);
        for (int i = 0; i < streak.points.Count; i++)
        {
            Assert.True(line.GetPosition(i) == streak.points[i].point);
            // frameTime / Dt counts frames, and each frame moves the controller 0.02 along x.
            Assert.Equal(streak.points[i].frameTime / Dt * 0.02f, streak.points[i].point.x, 3);
            if (i > 0)
            {
                // Consecutive snapshots are at least the 0.05 s record rate apart.
                Assert.True(streak.points[i].frameTime - streak.points[i - 1].frameTime > 0.049f);
            }
        }
    }

    [Fact]
    public void BothTriggersClearWhatWasRecorded()
    {
        MotionRecorder recorder = Scene(true);
        // With no timestamp, the file is named just "motion_graph_".
        Set(recorder, "m_TimestampType", MotionRecorder.TIMESTAMP_TYPE.NONE);
        Play();
        Frames(1);
        PulseGesture(new Vector3(0f, 1f, 0f));
        StreakGesture(5);
        GameObject ghost = Get<List<GameObject>>(recorder, "CreatedPulseNotes")[0];
        GameObject line = Get<List<GameObject>>(recorder, "CreatedStreakNotes")[0];
        Assert.True(File.Exists("Assets/Resources/recordings/motion_graph_.asset"));
        Assert.True(ghost && line);

        // A hand squeezes one trigger a frame before the other: the pulse gesture it starts goes too.
        m_Left.triggerAxis = 1f;
        Frames(1);
        GameObject started = Get<GameObject>(recorder, "CurrentPulseNote");
        m_Right.triggerAxis = 1f;
        Frames(1);

        // Destroyed Unity objects compare as false, so these checks cover destruction.
        Assert.False(started);
        Assert.False(ghost);
        Assert.False(line);
        Assert.Empty(Get<List<GameObject>>(recorder, "CreatedPulseNotes"));
        Assert.Empty(Get<List<GameObject>>(recorder, "CreatedStreakNotes"));
    }

    [Fact]
    public void HotkeysToggleRecordingAndRaiseTheEvent()
    {
        MotionRecorder recorder = Scene(false);
        var raised = new List<bool>();
        Get<MotionRecorder.OnToggleRecordEvent>(recorder, "m_OnToggleRecordEvent").AddListener(raised.Add);
        Play();
        Frames(1);

        m_Left.triggerAxis = 1f;
        Frames(2);
        // While not recording, pressing the trigger starts no pulse gesture.
        Assert.Null(Get<GameObject>(recorder, "CurrentPulseNote"));
        m_Left.triggerAxis = 0f;

        Tap(KeyCode.Return);
        PulseGesture(Vector3.one);
        Tap(KeyCode.Space);

        // Return turns recording on and Space turns it off, each raising the event once.
        Assert.Equal(new[] { true, false }, raised);
        Assert.False(Get<bool>(recorder, "m_IsRecording"));
        Assert.Single(Get<List<GameObject>>(recorder, "CreatedPulseNotes"));
    }

    [Fact]
    public void PulseFlashesTheLightAfterItsDelayAndEasesBack()
    {
        LightPulser pulser = Set(Add<LightPulser>("Lamp"), "m_OriginalColor", Color.white);
        Light light = Set(pulser.GetComponent<Light>(), "m_Intensity", 4f);
        Play();
        Frames(1);

        pulser.Pulse();
        // a pulse is pending: this one is ignored
        pulser.Pulse(10f, 2f, 0f);
        Seconds(0.45f);
        Assert.Equal(4f, light.intensity, 3);
        Seconds(0.1f);
        // The flash lands between 0.45 s and 0.55 s, lifting the intensity from 4 to 7–8.
        Assert.InRange(light.intensity, 7f, 8f);
        float flashed = light.intensity;
        Seconds(1f);
        // A second later it has eased most of the way back to 4.
        Assert.InRange(light.intensity, 4.01f, 5f);
        Assert.True(light.intensity < flashed);
    }
}
