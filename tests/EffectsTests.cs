/*
 * Drives single effect components in a test scene and checks what they leave behind: text,
 * material colours, mesh vertices, particle settings, transforms and line points. Each test builds
 * its objects with the base class's Add, Make and Set helpers, calls Play, then advances time with
 * Frames, Seconds or Tap. Results are compared through the two Near overloads, which allow a small
 * tolerance. The private ControllerLight and Fly builders set up a common starting state, so the
 * light tests and the swarm tests differ only in the values they change. Timed assertions are
 * placed just before and just after each expected change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using Xunit;

/// <summary>
/// Scene effects: debug text, controller light, emission, blob, particles, push, play area,
/// controller circle, and the swarm's flocking rules.
/// </summary>
public class EffectsTests : SceneTest
{
    /// <summary>
    /// Colours are compared on their largest channel difference: expected (1,0,0,1) against
    /// (0.999,0,0.998,1) gives 0.002, above the default 0.001, so that fails and the message prints
    /// the actual channels.
    /// </summary>
    private static void Near(Color expected, Color actual, float tolerance = 1e-3f)
    {
        float difference = Math.Max(Math.Max(Math.Abs(expected.r - actual.r), Math.Abs(expected.g - actual.g)),
            Math.Max(Math.Abs(expected.b - actual.b), Math.Abs(expected.a - actual.a)));
        Assert.True(difference <= tolerance, $"got {actual.r} {actual.g} {actual.b} {actual.a}");
    }

    /// <summary>
    /// Vectors are compared by straight-line distance, so the tolerance bounds the total error
    /// rather than each axis.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"got {actual.x} {actual.y} {actual.z}");
    }

    [Fact]
    public void DebugTextKeepsTheLastLinesShowsWhileButtonTwoIsHeldAndHidesFiveSecondsAfter()
    {
        var left = Add<VRTK_ControllerEvents>("Left");
        var text = Add<TextMesh>("Text");
        // The text starts hidden, so the later asserts show that adding text is what makes it
        // visible.
        text.gameObject.SetActive(false);
        var debug = Set(Add<DebuggingManager>("Debug"), "m_DebugOutputText", text, "m_LeftController", left,
            "m_RightController", Add<VRTK_ControllerEvents>("Right"), "m_MaxOutputLines", 3);
        Play();
        Frames(1);

        // Four lines into a three-line limit drop the oldest, "one".
        foreach (string line in new[] { "one", "two", "three", "four" })
        {
            debug.AddText(line);
        }
        Assert.Equal("two\nthree\nfour", text.text);
        Assert.True(text.gameObject.activeSelf);
        Seconds(3f);
        // With a second argument of true the call is expected to append without trimming, leaving
        // four lines.
        debug.AddText("five", true);
        Assert.Equal("two\nthree\nfour\nfive", text.text);
        // The hide timer counts from the last text added: 4.9 s after "five" the text is still
        // shown, and 5.1 s after it is hidden.
        Seconds(4.9f);
        Assert.True(text.gameObject.activeSelf);
        Seconds(0.2f);
        Assert.False(text.gameObject.activeSelf);

        // Holding button two on the left controller keeps the text shown past the five-second
        // timeout, and the timeout starts again from the release.
        left.buttonTwoPressed = true;
        Seconds(6f);
        Assert.True(text.gameObject.activeSelf);
        left.buttonTwoPressed = false;
        Seconds(4.9f);
        Assert.True(text.gameObject.activeSelf);
        Seconds(0.2f);
        Assert.False(text.gameObject.activeSelf);
    }

    /// <summary>A light stick of opaque red with a tip and torus, as on the controller.</summary>
    private ControllerLight ControllerLight(float lerpColorTimer)
    {
        // The stick starts opaque red and colorToChange is opaque blue, so the tests read recolour
        // progress from the blue channel and fade progress from alpha.
        var material = new Material();
        material.color = new Color(1f, 0f, 0f, 1f);
        var stick = Set(Add<MeshRenderer>("Stick"), "m_Material", material);
        // alphaTimer 1 makes the C fade last about one second, and lerpColorTimer sets the
        // recolour time each caller asks for.
        var light = Set(Add<ControllerLight>("Light"), "lightStick", stick, "torusTipObject", Make("Tip", null).transform,
            "torusPosition", Make("Torus", null).transform, "lerpColorTimer", lerpColorTimer, "alphaTimer", 1f, "brightnessFactor", 2f);
        light.colorToChange = new Color(0f, 0f, 1f, 1f);
        return light;
    }

    [Fact]
    public void ControllerLightFadesInOnCRecoloursOnVAndGrowsItsTipOnANote()
    {
        ControllerLight light = ControllerLight(0.5f);
        Transform tip = Get<Transform>(light, "torusTipObject"), torus = Get<Transform>(light, "torusPosition");
        // scaleFactor 2 is the size the tip grows to while a note is touched.
        Set(light, "scaleFactor", 2f);
        var note = Make("Note", null, typeof(SphereCollider), typeof(PulseNoteScript));
        note.transform.position = new Vector3(0f, 1f, 1f);
        // the note is only there to be touched
        note.GetComponent<PulseNoteScript>().enabled = false;
        Play();
        Frames(1);
        Material stick = Get<MeshRenderer>(light, "lightStick").material;

        // With alphaTimer 1 the C fade runs alpha from 0 to 1: about 0.5 at 0.5 s and full after
        // 1.1 s.
        Tap(KeyCode.C);
        Assert.InRange(stick.color.a, 0f, 0.05f);
        Seconds(0.5f);
        Assert.InRange(stick.color.a, 0.45f, 0.6f);
        Seconds(0.6f);
        Assert.InRange(stick.color.a, 0.98f, 1.05f);

        // With lerpColorTimer 0.5 the red-to-blue recolour is half done at 0.25 s, with blue about
        // 0.5, and is finished by 0.6 s.
        Tap(KeyCode.V);
        Seconds(0.25f);
        Assert.InRange(stick.color.b, 0.4f, 0.6f);
        Seconds(0.35f);
        Near(light.colorToChange, stick.color);

        // Touching sets the note's interacted flag and grows the tip from 1 toward 2 over about
        // half a second, reaching about 1.5 at 0.25 s. It also moves the torus onto the note.
        light.gameObject.SendMessage("OnTriggerEnter", note.GetComponent<Collider>());
        Assert.True(note.GetComponent<PulseNoteScript>().GetInteracted());
        Seconds(0.25f);
        Assert.InRange(tip.localScale.x, 1.4f, 1.6f);
        Seconds(0.3f);
        Near(new Vector3(2f, 2f, 2f), tip.localScale);
        Near(note.transform.position, torus.position);

        // Leaving clears the flag, sends the torus straight back to the origin and shrinks the tip
        // back to one.
        light.gameObject.SendMessage("OnTriggerExit", note.GetComponent<Collider>());
        Assert.False(note.GetComponent<PulseNoteScript>().GetInteracted());
        Near(Vector3.zero, torus.position);
        Seconds(0.6f);
        Near(Vector3.one, tip.localScale);
    }

    [Fact]
    public void ColourChangeTakesLerpColorTimerSecondsAndThenLetsCFade()
    {
        ControllerLight light = ControllerLight(2f);
        Play();
        Frames(1);
        Material stick = Get<MeshRenderer>(light, "lightStick").material;

        Tap(KeyCode.V);
        // A two-second recolour is halfway through at 1 s, with red and blue both about 0.5.
        Seconds(1f);
        Near(new Color(0.5f, 0f, 0.5f, 1f), stick.color, 0.02f);
        Seconds(1f);
        Near(light.colorToChange, stick.color);
        // Once the recolour has ended, a C tap restarts the fade from alpha 0.
        Tap(KeyCode.C);
        Assert.InRange(stick.color.a, 0f, 0.05f);
    }

    [Fact]
    public void EmissionFollowsACosineAtItsBpmOnOffOrHalfABeat()
    {
        var renderers = new List<Renderer>();
        for (int beat = 0; beat < 3; beat++)
        {
            var material = new Material();
            material.SetColor("_EmissionColor", new Color(1f, 0.5f, 0f, 1f));
            // The three modifiers share bpm 60 and min 0.2 and differ only in beatOffset 0, 1 and
            // 2.
            var mod = Set(Add<ShaderEmmisionMod>("Glow" + beat), "bpm", 60f, "min", 0.2f, "beatOffset", beat);
            renderers.Add(Set(mod.gameObject.AddComponent<MeshRenderer>(), "m_Material", material));
        }
        Play();
        // Twenty frames let time move on, so the cosine is away from its starting value.
        Frames(20);

        float[] phases = { 0f, 3f, 1.5f };
        for (int beat = 0; beat < 3; beat++)
        {
            // The expected factor maps the cosine from -1..1 into min..1. cos = -1 gives 0/2·0.8 +
            // 0.2 = 0.2, and cos = 1 gives 1.0. The phases 0, 3 and 1.5 are the ones expected for
            // the three beat offsets.
            float offset = (Mathf.Cos(Time.time * 6f + phases[beat]) + 1f) / 2f * 0.8f + 0.2f;
            Near(new Color(1f, 0.5f, 0f, 1f) * offset, renderers[beat].material.GetColor("_EmissionColor"));
            // The same scaled colour must also be on the renderer's m_Emissive, not only in the
            // material.
            Near(new Color(1f, 0.5f, 0f, 1f) * offset, Get<Color>(renderers[beat], "m_Emissive"));
        }
    }

    [Fact]
    public void BlobRipplesItsVerticesAlongTheirNormals()
    {
        var mesh = new Mesh();
        // Two vertices with different normals show that each vertex moves only along its own
        // normal.
        mesh.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(0.5f, 0f, 1f) };
        mesh.normals = new[] { Vector3.up, new Vector3(0f, 0f, 1f) };
        var filter = Set(Add<MeshFilter>("Blob"), "m_Mesh", mesh);
        filter.gameObject.AddComponent<Blob>();
        Play();
        Frames(1);

        float t = Time.time;
        Vector3[] rippled = filter.mesh.vertices;
        // Each vertex moves by (sin(2(x + t)) + cos(2(z + t))) · 0.14 along its normal. At (0,0,0)
        // that is (sin 2t + cos 2t) · 0.14 upward; at (0.5,0,1) it is the same form with x 0.5 and
        // z 1, added to z.
        Near(Vector3.up * (Mathf.Sin(t * 2f) + Mathf.Cos(t * 2f)) * 0.14f, rippled[0]);
        Near(new Vector3(0.5f, 0f, 1f + (Mathf.Sin((0.5f + t) * 2f) + Mathf.Cos((1f + t) * 2f)) * 0.14f), rippled[1]);
    }

    [Fact]
    public void StreakParticlesSpeedUpWhileTheMouseIsHeldOnIt()
    {
        var particles = Add<ParticleSystem>("Streak");
        particles.gameObject.AddComponent<StreakNotePulse>();
        Play();
        Frames(1);

        // a press that starts elsewhere does not count
        Host.Press(KeyCode.Mouse0);
        Frames(1);
        particles.gameObject.SendMessage("OnMouseEnter", null);
        Frames(1);
        // The press began off the particles, so entering with the button already down keeps the
        // base start speed of 5.
        Assert.Equal(5f, particles.main.startSpeedMultiplier);
        Host.Release(KeyCode.Mouse0);
        Frames(1);

        Host.Press(KeyCode.Mouse0);
        Frames(1);
        // A press made while the pointer is over the particles raises start speed to 25 and
        // emission to 20.
        Assert.Equal(25f, particles.main.startSpeedMultiplier);
        Assert.Equal(20f, particles.emission.rateOverTimeMultiplier);
        particles.gameObject.SendMessage("OnMouseExit", null);
        Frames(1);
        // Leaving drops the speed to 5, and entering again with the button still down restores 25
        // without a new press.
        Assert.Equal(5f, particles.main.startSpeedMultiplier);
        particles.gameObject.SendMessage("OnMouseEnter", null);
        Frames(1);
        Assert.Equal(25f, particles.main.startSpeedMultiplier);
        Host.Release(KeyCode.Mouse0);
        particles.gameObject.SendMessage("OnMouseUp", null);
        Frames(1);
        // After the release and mouse-up both values return to the base 5 and 10.
        Assert.Equal(5f, particles.main.startSpeedMultiplier);
        Assert.Equal(10f, particles.emission.rateOverTimeMultiplier);
    }

    [Fact]
    public void PushCloneFollowsTheHiddenOriginalAndIsPushedByPushersInRange()
    {
        var body = Make("Body", null, typeof(MeshRenderer), typeof(Push));
        var hand = Make("Hand", null);
        hand.transform.position = new Vector3(0.5f, 0f, 0f);
        // Only the MeshRenderer is listed for abduction, so the test can see it disabled on the
        // original and enabled on the clone.
        Push push = Set(body.GetComponent<Push>(), "m_AbductComponents", new Component[] { body.GetComponent<MeshRenderer>() },
            "m_Pushers", new[] { new Push.Pusher { transform = hand.transform, force = 60f, range = 2f } });
        Play();
        Frames(1);

        // On start the original is renamed, and its listed components and its own Push are turned
        // off. A renamed clone takes over with them on, and the clone's Push points at the clone
        // itself.
        GameObject clone = Get<GameObject>(push, "m_BodysnatcherGameObject");
        Assert.Equal("Body (Abducted)", body.name);
        Assert.Equal("Body (Bodysnatcher)", clone.name);
        Assert.False(body.GetComponent<MeshRenderer>().enabled || push.enabled);
        Assert.True(clone.GetComponent<MeshRenderer>().enabled && clone.GetComponent<Push>().enabled);
        Assert.Same(clone, Get<GameObject>(clone.GetComponent<Push>(), "m_BodysnatcherGameObject"));

        // The hand at x 0.5, within range 2, pushes the clone from the origin to about x -1 in one
        // second.
        Seconds(1f);
        Near(new Vector3(-1f, 0f, 0f), clone.transform.position, 0.01f);
        // With the hand moved out of range, the clone is expected to catch up with the original,
        // which now stands at z 3.
        hand.transform.position = new Vector3(5f, 0f, 0f);
        body.transform.position = new Vector3(0f, 0f, 3f);
        Seconds(2f);
        Near(body.transform.position, clone.transform.position, 0.01f);
    }

    [Fact]
    public void PlayAreaRingAndVolumetricLights()
    {
        var light = Make("Volumetric", Prefabs, typeof(Light));
        // These values shape the scene: a ring of precision 8, radius 2 and height 0.5, 7 bottom
        // lights at radius 3, and 34 top lights at radius 1 and height 3.
        var area = Set(Add<PlayAreaRenderer>("PlayArea"), "mPrecision", 8, "mRadius", 2f, "mHeight", 0.5f, "mBottomLightCount", 7f,
            "mBottomLightRadius", 3f, "mTopLightCount", 34f, "mTopLightsHeight", 3f, "mTopLightRadius", 1f, "mVolumetricLightPrefab", light);
        var ring = area.gameObject.AddComponent<LineRenderer>();
        Play();
        Frames(1);

        // The ring holds the 8 points plus two more that repeat points 0 and 1, hence i % 8. Point
        // 0, for example, is (2, 0.5, 0).
        Assert.Equal(10, ring.positionCount);
        for (int i = 0; i < 10; i++)
        {
            float angle = i % 8 * Mathf.PI / 4f;
            Near(new Vector3(Mathf.Cos(angle) * 2f, 0.5f, Mathf.Sin(angle) * 2f), ring.GetPosition(i));
        }

        var bottom = Get<List<PlayAreaRenderer.LightMov>>(area, "BottomVolumetricLights");
        var top = Get<List<PlayAreaRenderer.LightMov>>(area, "TopVolumetricLights");
        // Counts whose summed angle steps land just under 360 degrees
        Assert.Equal(7, bottom.Count);
        Assert.Equal(34, top.Count);
        // Bottom light 1 sits one step of 2π/7 round a radius-3 circle at height 0. Top light 17
        // is 17·2π/34 = π round, so at (-1, 3, 0).
        float step = 2f * Mathf.PI / 7f;
        Near(new Vector3(Mathf.Cos(step) * 3f, 0f, Mathf.Sin(step) * 3f), bottom[1].mObject.transform.position);
        Near(new Vector3(-1f, 3f, 0f), top[17].mObject.transform.position);
        // All lights start disabled, and the on and off calls switch every one of them.
        var lights = new List<Light>();
        bottom.ForEach(l => lights.Add(l.mObject.GetComponent<Light>()));
        top.ForEach(l => lights.Add(l.mObject.GetComponent<Light>()));
        Assert.DoesNotContain(lights, l => l.enabled);
        area.SetLightsOn();
        Assert.All(lights, l => Assert.True(l.enabled));
        area.SetLightsOff();
        Assert.DoesNotContain(lights, l => l.enabled);

        // By default the lights turn from frame to frame.
        Quaternion before = bottom[0].mObject.transform.rotation;
        Frames(30);
        Assert.NotEqual(before, bottom[0].mObject.transform.rotation);
        // Static lights hold fixed directions. Bottom light 0, at (3,0,0), faces straight out
        // along x. Top light 17, at (-1,3,0), faces along (1,-3.5,0), toward the point (0,-0.5,0).
        area.SetLightsStatic();
        Frames(30);
        Near(new Vector3(1f, 0f, 0f), bottom[0].mObject.transform.forward);
        Near(new Vector3(1f, -3.5f, 0f).normalized, top[17].mObject.transform.forward);
        // Switching back to moving turns them away from the static direction again.
        area.SetLightsMoving();
        Frames(30);
        Assert.True(Vector3.Distance(new Vector3(1f, 0f, 0f), bottom[0].mObject.transform.forward) > 1e-3f);
    }

    [Fact]
    public void ControllerCircleLaysItsPointsOnItsLine()
    {
        var line = Add<LineRenderer>("Circle");
        // The position is set before start, so the last assert shows which coordinate the script
        // changes.
        line.transform.localPosition = new Vector3(1f, 2f, 3f);
        Set(Add<ControllerCircleInstantiationScript>("Controller"), "radius", 2f, "segments", 4, "line", line);
        Play();
        Frames(1);

        Assert.Equal(4, line.positionCount);
        // With radius 2 and 4 segments the points start at the top and step clockwise: each is
        // (sin a, cos a, 0)·2 for a = 0, 90, 180 and 270 degrees.
        Vector3[] expected = { new Vector3(0f, 2f, 0f), new Vector3(2f, 0f, 0f), new Vector3(0f, -2f, 0f), new Vector3(-2f, 0f, 0f) };
        for (int i = 0; i < 4; i++)
        {
            Near(expected[i], line.GetPosition(i));
        }
        // Only the local x is moved, to -0.2; y 2 and z 3 are kept.
        Near(new Vector3(-0.2f, 2f, 3f), line.transform.localPosition);
    }

    /// <summary>A firefly of a cluster that only flocks: no wander, snap, anchor or neighbours.</summary>
    private SwarmBehaviour Fly(string cluster, Vector3 position)
    {
        // Each fly gets a cluster id and its own material, so swarm lookups and colour changes
        // work on it. With alignment and separation at 0, cohesion is the only flocking rule left.
        var fly = Add<SwarmBehaviour>("Fly");
        Set(fly.GetComponent<ClusterID>(), "id", cluster);
        Set(fly.GetComponent<MeshRenderer>(), "m_Material", new Material());
        fly.transform.position = position;
        return Set(fly, "m_EnableWander", false, "m_SnapWhenFar", false, "m_AnchorSwarmRatio", 1f, "m_Alignment", 0f, "m_Seperation", 0f,
            "m_EnableRandomNeighbours", false);
    }

    [Fact]
    public void SwarmCentreKeepsUpdatingAfterAMemberIsDestroyedMidRound()
    {
        // The three flies start at x 0, 2 and 10.
        SwarmBehaviour a = Fly("flies", Vector3.zero), b = Fly("flies", new Vector3(2f, 0f, 0f)), c = Fly("flies", new Vector3(10f, 0f, 0f));
        Play();
        Frames(1);

        // a drifting fly is disabled, as GameManager does, and goes before its round is done
        c.enabled = false;
        UnityEngine.Object.Destroy(c.gameObject);
        Seconds(3f);

        // After c is gone, a and b are expected to gather at their own midpoint, x 1, so c's last
        // position no longer counts in the centre.
        Assert.InRange(a.transform.position.x, 0.9f, 1.1f);
        Assert.InRange(b.transform.position.x, 0.9f, 1.1f);
    }

    [Fact]
    public void CloserHandsPushTheSwarmHarder()
    {
        // Each fly is in its own cluster, so no pull from another fly mixes into the measured
        // move.
        SwarmBehaviour near = Fly("near", new Vector3(0.25f, 0f, 0f)), far = Fly("far", new Vector3(0f, 5f, 0f));
        var farHand = Make("FarHand", null);
        farHand.transform.position = new Vector3(-1f, 5f, 0f);
        Set(near, "m_Controllers", new[] { Make("NearHand", null).transform });
        Set(far, "m_Controllers", new[] { farHand.transform });
        Play();
        Frames(1);

        // each hand within the radius scales the speed by 1 + radius / dist² * force
        Assert.Equal(0.25f + 17f * Dt, near.transform.position.x, 4);
        Assert.Equal(2f * Dt, far.transform.position.x, 4);
    }

    [Fact]
    public void SwarmColourChangesKeepingItsAlpha()
    {
        SwarmBehaviour fly = Fly("flies", Vector3.zero);
        Material material = fly.GetComponent<MeshRenderer>().material;
        material.color = new Color(1f, 1f, 1f, 0.3f);
        Play();

        // SetColor takes the new rgb but keeps the material's alpha of 0.3, and writes the
        // emission colour as well.
        fly.SetColor(new Color(1f, 0f, 0f, 1f));
        Near(new Color(1f, 0f, 0f, 0.3f), material.color);
        Near(new Color(1f, 0f, 0f, 0.3f), material.GetColor("_EmissionColor"));
        // With false as the second argument, the given alpha of 0.5 is used instead.
        fly.SetColor(new Color(0f, 1f, 0f, 0.5f), false);
        Near(new Color(0f, 1f, 0f, 0.5f), material.color);
    }

    [Fact]
    public void SwarmWithoutAnAnchorMovesWhileSnapIsOn()
    {
        SwarmBehaviour a = Fly("flies", Vector3.zero);
        Fly("flies", new Vector3(4f, 0f, 0f));
        // Even with no anchor set, turning snap on must not stop a: cohesion toward the fly at x 4
        // is expected to move it about one unit in a second.
        Set(a, "m_SnapWhenFar", true);
        Play();
        Seconds(1f);

        Assert.InRange(a.transform.position.x, 0.5f, 1.5f);
    }

    [Fact]
    public void SwarmIgnoresANeighbourDestroyedBeforeTheShuffle()
    {
        SwarmBehaviour a = Fly("flies", Vector3.zero), b = Fly("flies", new Vector3(0.5f, 0f, 0f));
        // Separation is the only rule on a, so the only force on it came from b, 0.5 away.
        Set(a, "m_EnableRandomNeighbours", true, "m_Seperation", 1f, "m_Cohesion", 0f);
        Play();
        Frames(1);
        UnityEngine.Object.Destroy(b.gameObject);
        Frames(1);

        // b is still in a's neighbour list, but no longer pushes a away
        Vector3 before = a.transform.position;
        // Once b is destroyed, a is expected to stay put over ten frames.
        Frames(10);
        Near(before, a.transform.position);
    }
}
