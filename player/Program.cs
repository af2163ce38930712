// The start: does what Unity does around the scripts. It builds the game's scene (an inactive root,
// fields set as the scene file gives them, then the root activated) and runs it at 60 frames a
// second until the credits have faded out. Art is blank: default materials and generated tones.
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public static class Program
{
    /// <summary>
    /// Runs one play-through on a fixed clock and reports progress on the console. It returns 0
    /// when the credits have faded out, and 1 when all 18000 frames (300 seconds at 60 frames a
    /// second) pass first.
    /// </summary>
    public static int Main()
    {
        GameScene scene = GameScene.Build();
        // Build sets every serialized field while the root is inactive, so the components wake
        // here with their references already in place.
        scene.Root.SetActive(true);
        // BPMManager.OnBeat invokes listeners before it increments CurrentBeat, so the callback
        // sees the beat being played. Beats 0, 4, 8 open bars; at beat 8 it prints "Bar 2".
        scene.Beat.RegisterOnBeatEvent(() =>
        {
            if (scene.Beat.CurrentBeat % 4 == 0)
                Console.WriteLine("Bar " + scene.Beat.CurrentBar);
        });

        // Every note component seen so far; Add returns true only for one not seen before, so each
        // note counts once.
        var completed = new HashSet<BaseNoteScript>();
        bool creditsShown = false;
        int soloFrames = 0;
        // One event-args object, reused for every touch, naming the right controller as the object
        // that touches.
        var touch = new InteractableObjectEventArgs { interactingObject = scene.Right.gameObject };
        for (int frame = 0; frame < 60 * 300; frame++)
        {
            // G is released at the start of every frame, so it is down only on frames where a new
            // note appeared, not held across frames.
            Host.Release(KeyCode.G);
            // G completes the notes that wait: it is the game's own debug key.
            bool waiting = false;
            // Notes spawned under the note manager since the last frame show up as new entries,
            // and any one of them sets waiting.
            foreach (BaseNoteScript note in scene.Notes.GetComponentsInChildren<BaseNoteScript>())
                waiting |= completed.Add(note);
            if (waiting)
                Host.Press(KeyCode.G);
            // Prints only on the frame where the first note ever seen appears, and only if it
            // arrived alone so that Count is exactly 1.
            if (waiting && completed.Count == 1)
                Console.WriteLine("Splash screens over at " + Time.time + " s: " + scene.Notes.transform.childCount + " notes spawned");

            // While solo mode is on, the right hand touches one key, a frame after the keys wake.
            soloFrames = scene.Solo.gameObject.activeSelf ? soloFrames + 1 : 0;
            // soloFrames counts consecutive frames with solo mode active and drops to 0 when it
            // goes off. It equals 2 only on the second active frame, so each time solo mode turns
            // on, the right hand touches its first key exactly once.
            if (soloFrames == 2)
                scene.Solo.GetComponentInChildren<VRTK_InteractableObject>().OnInteractableObjectTouched(touch);

            // Advances the whole scene by a sixtieth of a second; the checks below read the state
            // this frame left.
            Host.Frame(1f / 60f);

            // The credits screen's alpha, read from the main colour of its material.
            float creditsAlpha = scene.Credits.material.color.a;
            // The message prints only on the frame where alpha first passes 0.5; the flag set
            // below then stays true.
            if (creditsAlpha > 0.5f && !creditsShown)
                Console.WriteLine("Credits shown");
            creditsShown |= creditsAlpha > 0.5f;
            // A zero alpha before the credits were seen does not end the run; only a fade that
            // reaches exactly 0 afterwards does.
            if (creditsShown && creditsAlpha == 0f)
            {
                Console.WriteLine("Credits faded out; the track reached beat " + scene.Beat.CurrentBeat);
                return 0;
            }
        }
        Console.WriteLine("Time limit passed; the track reached beat " + scene.Beat.CurrentBeat);
        return 1;
    }
}

/// <summary>
/// The game's scene, made of the project's own classes.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Root holds the live scene. Prefabs is a second inactive root whose children are templates
    /// handed to the scripts, and nothing here activates it.
    /// </summary>
    public GameObject Root, Prefabs;
    public GameManager Game;
    public NoteManagerScript Notes;
    public BPMManager Beat;
    public SpeakerManager Speakers;
    public SoloModeManager Solo;
    public VRTK_ControllerEvents Left, Right;
    public Renderer Credits;
    /// <summary>
    /// The five-note chain from MakeTrack, handed to the note manager.
    /// </summary>
    public TrackHeader Track;
    /// <summary>
    /// Notes, clips and SpeakerManager's entries all refer to these same two instances, and
    /// matching is by reference.
    /// </summary>
    public SpeakerEnumerationDefinition[] SpeakerNames;

    /// <summary>
    /// Builds every object under the inactive Root, parents it with Make and fills private
    /// serialized fields with Set, then returns with Root still inactive for Main to activate. Each
    /// object must exist before the Set that passes it on, which fixes much of the order below.
    /// </summary>
    public static GameScene Build()
    {
        var s = new GameScene();
        s.Root = new GameObject("Scene");
        s.Root.SetActive(false);
        s.Prefabs = new GameObject("Prefabs");
        s.Prefabs.SetActive(false);
        GameObject root = s.Root, prefabs = s.Prefabs;

        // The controllers stand 0.3 m to either side, 1.2 m up and 0.3 m forward.
        s.Left = Controller("LeftController", root, new Vector3(-0.3f, 1.2f, 0.3f));
        s.Right = Controller("RightController", root, new Vector3(0.3f, 1.2f, 0.3f));
        GameObject debugging = Make("Debugging", root, typeof(DebuggingManager));
        GameObject text = Make("DebugText", debugging, typeof(TextMesh));
        text.SetActive(false);
        Set(debugging.GetComponent<DebuggingManager>(), "m_DebugOutputText", text.GetComponent<TextMesh>(), "m_LeftController", s.Left, "m_RightController", s.Right);
        Transform head = Make("Head", root).transform;
        head.position = new Vector3(0, 1.7f, 0);
        Transform anchor = Make("FlockAnchor", root).transform;
        // The flock anchor is 1.5 m up and 1.5 m ahead of the head's spot.
        anchor.position = new Vector3(0, 1.5f, 1.5f);

        GameObject firefly = Firefly("Firefly", prefabs, anchor);
        GameObject flock = Make("Flock", root);
        // Six live fireflies, each put at a random point within 1 m of the anchor, so their
        // positions differ from run to run.
        for (int i = 0; i < 6; i++)
            Firefly("Swarm" + i, flock, anchor).transform.position = anchor.position + UnityEngine.Random.insideUnitSphere;
        // "flock" is the ClusterID id that Firefly gives every fly, and "bright" is the tag of
        // Note1 in MakeTrack.
        Set(Make("SwarmManager", root, typeof(SwarmManager)).GetComponent<SwarmManager>(),
            "m_ClusterSwarm", "flock", "m_MoodBreakerTag", "bright", "m_DebugTransformPrefab", Make("AnchorMarker", prefabs));

        SplashScreenManager splash = Make("SplashScreens", root, typeof(SplashScreenManager)).GetComponent<SplashScreenManager>();
        // The credits screen is made first, then the two logo screens, all as children of the
        // splash manager.
        s.Credits = Screen("Credits", splash.gameObject);
        Set(splash, "m_MirerelLogoObject", Screen("FirstLogo", splash.gameObject).gameObject,
            "m_FenteRixLogoObject", Screen("SecondLogo", splash.gameObject).gameObject, "m_CreditsObject", s.Credits.gameObject);

        // Named Speaker0 and Speaker1; MakeTrack alternates notes between them by index.
        s.SpeakerNames = new[] { ScriptableObject.CreateInstance<SpeakerEnumerationDefinition>(), ScriptableObject.CreateInstance<SpeakerEnumerationDefinition>() };
        s.Speakers = Make("Speakers", root, typeof(SpeakerManager)).GetComponent<SpeakerManager>();
        var speakers = new SpeakerManager.Speaker[2];
        for (int i = 0; i < 2; i++)
        {
            s.SpeakerNames[i].name = "Speaker" + i;
            speakers[i] = new SpeakerManager.Speaker { speaker = s.SpeakerNames[i], audioSource = Make("Speaker" + i, s.Speakers.gameObject, typeof(SpectrumAnalyzer)).GetComponent<AudioSource>() };
        }
        Set(s.Speakers, "m_Speakers", speakers);

        GameObject band = Make("Band", prefabs, typeof(LineRenderer));
        Set(band.GetComponent<LineRenderer>(), "m_Material", new Material());
        // Two positions, so each visual band is a single line segment.
        band.GetComponent<LineRenderer>().positionCount = 2;
        SpectrumVisualizer visualizer = Set(Make("Visualizer", root, typeof(SpectrumVisualizer)).GetComponent<SpectrumVisualizer>(), "m_VisualBandPrefab", band);
        Set(Make("Spectrum", root, typeof(SpectrumManager)).GetComponent<SpectrumManager>(), "m_SpectrumVisualizer", visualizer);

        s.Beat = Make("Beat", root, typeof(BPMManager)).GetComponent<BPMManager>();
        // An 8 s tone at 110 Hz. At 120 BPM a beat lasts 0.5 s, so one pass of the clip spans 16
        // beats, or four bars.
        Set(s.Beat, "m_Track", Tone("Track", 110f, 8f), "m_BPM", 120f);
        // Looping keeps the track playing past its 8 s instead of stopping at the end of the clip.
        s.Beat.GetComponent<AudioSource>().loop = true;

        // The solo, unsolo and end tags match Note2, Note3 and Note4 in MakeTrack, and the two key
        // frames match Note0 and Note1.
        Set(Make("Atmosphere", root, typeof(AtmosphereManager)).GetComponent<AtmosphereManager>(),
            "primarySwarmIDs", new[] { "flock" }, "secondarySwarmIDs", new string[0], "m_SpectrumVisualizer", visualizer,
            "m_SoloModeEnableTag", "solo", "m_SoloModeDisableTag", "unsolo", "m_EndingNoteTag", "end",
            "m_NoteKeyFrames", new[] { KeyFrame("calm", new Color(0.2f, 0.3f, 1f), new Color(0f, 1f, 1f)), KeyFrame("bright", new Color(1f, 0.9f, 0.2f), new Color(1f, 0.2f, 0.1f)) });

        s.Solo = Make("Solo", root, typeof(SoloModeManager)).GetComponent<SoloModeManager>();
        s.Solo.transform.position = head.position;
        var keys = new Key[3];
        // Two key sets, 4 and 8 beats long, each holding one clip per key.
        var sets = new[] { new SoloModeManager.PianokeySet { beatDuration = 4, clips = new AudioClip[3] }, new SoloModeManager.PianokeySet { beatDuration = 8, clips = new AudioClip[3] } };
        for (int i = 0; i < 3; i++)
        {
            keys[i] = new Key { m_Audio = ScriptableObject.CreateInstance<KeyAudioDefinition>() };
            keys[i].m_Audio.name = "Key" + i;
            // Each key is a quarter higher than the last: the low set is 262, 327.5 and 393 Hz,
            // and the high set doubles these to 524, 655 and 786 Hz.
            sets[0].clips[i] = Tone("Low" + i, 262f * (1 + i * 0.25f), 1f);
            sets[1].clips[i] = Tone("High" + i, 524f * (1 + i * 0.25f), 1f);
        }
        Set(s.Solo, "m_KeyObjectPrefab", Make("PianoKey", prefabs, typeof(SoloModeKey)), "m_Keys", keys, "m_PianoKeySets", sets);

        // SpeakerNames must already be filled, since each note and clip takes one of them.
        s.Track = MakeTrack(s.SpeakerNames);
        s.Notes = Make("Notes", root, typeof(NoteManagerScript)).GetComponent<NoteManagerScript>();
        s.Notes.trackHeader = s.Track;
        Set(s.Notes, "pulseNotePrefab", PulseNote(prefabs), "streakNotePrefab", StreakNote(prefabs));

        // GameManager is made last because its fields take the controllers, head, anchor, firefly
        // template, note manager and splash manager made above.
        s.Game = Make("GameManager", root, typeof(GameManager)).GetComponent<GameManager>();
        Set(s.Game, "m_LeftController", s.Left.transform, "m_RightController", s.Right.transform, "m_HeadTransform", head,
            "m_AvoidanceTransforms", new[] { head }, "m_FlockAnchor", anchor, "m_PulseNoteCompletedObject", firefly,
            "m_PulseNoteCompletedCount", 5, "m_ControllerEvents", new[] { s.Left, s.Right },
            "m_NoteManager", s.Notes, "m_SplashScreenManager", splash);
        return s;
    }

    /// <summary>
    /// Five notes in a chain; each one activates the next and deactivates the one before.
    /// </summary>
    private static TrackHeader MakeTrack(SpeakerEnumerationDefinition[] speakers)
    {
        // Each note is wired to the one before it, then appended, so m_Nodes[i - 1] is always the
        // previous note while note i is being built.
        TrackHeader track = ScriptableObject.CreateInstance<TrackHeader>();
        track.Initialize("Track", 0);
        string[] tags = { "calm", "bright", "solo", "unsolo", "end" };
        // Paired with tags by index: Note0 has no sync, Note1 syncs on the first beat, and so on
        // to Note4 on the fourth beat.
        SYNC_TYPE[] syncs = { SYNC_TYPE.NONE, SYNC_TYPE.FIRST_BEAT, SYNC_TYPE.SECOND_BAR, SYNC_TYPE.FOURTH_BAR, SYNC_TYPE.FOURTH_BEAT };
        for (int i = 0; i < tags.Length; i++)
        {
            TrackNode node = ScriptableObject.CreateInstance<TrackNode>();
            node.Initialize("Note" + i, i);
            node.m_Tag = tags[i];
            node.m_SyncType = syncs[i];
            // Even notes use Speaker0 and odd notes Speaker1.
            node.m_speakerID = speakers[i % 2];
            node.m_MotionGraph = ScriptableObject.CreateInstance<MotionGraphDefinition>();
            // The start points run along x at -0.8, -0.4, 0, 0.4 and 0.8 m, each 1.4 m up and 0.5
            // m ahead.
            node.m_MotionGraph.AddNewPoint(new Vector3(0.4f * i - 0.8f, 1.4f, 0.5f), 0f, 0f);
            // Only Note1 gets three more points, a small arc that rises to 1.6 m.
            if (i == 1)
                node.m_MotionGraph.AddPointsFromArray(new[] { new Vector3(-0.2f, 1.5f, 0.5f), new Vector3(0f, 1.6f, 0.5f), new Vector3(0.2f, 1.5f, 0.5f) });
            // The complete clip plays on the note's own speaker at 330 + 55i Hz (330 to 550 Hz)
            // for 1 s, or 2 s for the last note.
            node.m_vocoloxClips[(int)TrackNode.NodeAudioType.COMPLETE].vList.Add(Clip(speakers[i % 2], SYNC_TYPE.NONE, 330f + 55f * i, i == 4 ? 2f : 1f));
            // The activate clip plays on the other speaker at 220 + 55i Hz for half a second,
            // synced to the first beat.
            node.m_vocoloxClips[(int)TrackNode.NodeAudioType.ACTIVATE].vList.Add(Clip(speakers[(i + 1) % 2], SYNC_TYPE.FIRST_BEAT, 220f + 55f * i, 0.5f));
            // Note0 has no predecessor; every later note is activated by the one before it and
            // deactivates it in turn.
            if (i > 0)
            {
                track.m_Nodes[i - 1].AddActivate(node);
                node.AddDeactivate(track.m_Nodes[i - 1]);
            }
            track.m_Nodes.Add(node);
        }
        return track;
    }

    private static GameObject PulseNote(GameObject prefabs)
    {
        GameObject note = Make("PulseNote", prefabs, typeof(PulseNoteScript), typeof(VRTK_InteractableObject), typeof(SphereCollider));
        // The prefab's state starts at Active, and its interactable is the one on the same object.
        Set(note.GetComponent<PulseNoteScript>(), "inter", note.GetComponent<VRTK_InteractableObject>(), "state", NoteState.Active);
        GameObject node = Make("PulseNode", note, typeof(PulseNode));
        Make("core", node, typeof(ParticleSystem));
        Make("fireflies", node, typeof(ParticleSystem));
        Make("WindZone", node, typeof(WindZone));
        return note;
    }

    private static GameObject StreakNote(GameObject prefabs)
    {
        GameObject note = Make("StreakNote", prefabs, typeof(StreakNoteScript), typeof(StreakNode), typeof(VRTK_InteractableObject));
        Set(note.GetComponent<LineRenderer>(), "m_Material", new Material());
        Make("StreakEfx", note, typeof(ParticleSystem));
        Make("Fireflies", note, typeof(ParticleSystem));
        Make("WindZone", note, typeof(WindZone));
        // Rings is the container, and the Ring object under Prefabs is the template the script is
        // given to clone.
        Set(note.GetComponent<StreakNoteScript>(), "state", NoteState.Active, "interactables_cont", Make("Rings", note),
            "objectToClone", Make("Ring", prefabs, typeof(InteractableTorusScript), typeof(SphereCollider)));
        // m_StreakPulse is public, so it is assigned directly rather than through Set.
        note.GetComponent<StreakNoteScript>().m_StreakPulse = Make("StreakPulse", prefabs, typeof(Light));
        return note;
    }

    private static VRTK_ControllerEvents Controller(string name, GameObject root, Vector3 position)
    {
        GameObject controller = Make(name, root, typeof(VRTK_ControllerEvents));
        GameObject light = Make("ControllerLight", controller, typeof(ControllerLight), typeof(SphereCollider));
        Set(light.GetComponent<ControllerLight>(), "lightStick", Screen("LightStick", light), "torusTipObject", Make("TorusTip", light).transform,
            "torusPosition", Make("TorusPosition", light).transform, "lerpColorTimer", 0.5f, "alphaTimer", 0.5f, "brightnessFactor", 1f,
            "scaleFactor", 2f, "colorToChange", new Color(0.2f, 0.6f, 1f));
        // Placed after its children are made, which keep their world position when parented.
        controller.transform.position = position;
        return controller.GetComponent<VRTK_ControllerEvents>();
    }

    /// <summary>
    /// Each fly's cluster id is "flock", the name SwarmManager and the atmosphere's primary swarm
    /// list use.
    /// </summary>
    private static GameObject Firefly(string name, GameObject parent, Transform anchor)
    {
        GameObject fly = Make(name, parent, typeof(SwarmBehaviour));
        Set(fly.GetComponent<ClusterID>(), "id", "flock");
        Set(fly.GetComponent<MeshRenderer>(), "m_Material", White());
        Set(fly.GetComponent<SwarmBehaviour>(), "m_AnchorTransform", anchor, "m_WanderMinTimer", 0.5f, "m_WanderMaxTimer", 1f);
        return fly;
    }

    /// <summary>
    /// Each screen gets its own new white material, so changing one screen's colour leaves the
    /// others alone.
    /// </summary>
    private static MeshRenderer Screen(string name, GameObject parent)
    {
        MeshRenderer screen = Make(name, parent, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        return Set(screen, "m_Material", White());
    }

    private static Material White()
    {
        var material = new Material();
        material.color = Color.white;
        return material;
    }

    private static AtmosphereManager.NoteKeyFrame KeyFrame(string tag, Color mood, Color note)
    {
        // The secondary colours are the primary ones halved, alpha included, so (1, 0.9, 0.2, 1)
        // gives (0.5, 0.45, 0.1, 0.5).
        return new AtmosphereManager.NoteKeyFrame { noteTag = tag, PrimaryMoodColor = mood, SecondaryMoodColor = mood * 0.5f, PrimaryNoteColor = note, SecondaryNoteColor = note * 0.5f };
    }

    /// <summary>
    /// The clip is named after its frequency, so names can repeat: Clip440 is both Note2's complete
    /// clip and Note4's activate clip.
    /// </summary>
    private static VocoloxClip Clip(SpeakerEnumerationDefinition speaker, SYNC_TYPE sync, float frequency, float seconds)
    {
        VocoloxClip clip = ScriptableObject.CreateInstance<VocoloxClip>();
        clip.name = "Clip" + frequency;
        clip.audioClip = Tone(clip.name, frequency, seconds);
        clip.speaker = speaker;
        clip.synchType = sync;
        return clip;
    }

    /// <summary>
    /// A mono sine at half amplitude, 8000 samples a second, starting at phase 0. Its length is
    /// seconds times rate, truncated: 8 s gives 64000 samples and 0.5 s gives 4000.
    /// </summary>
    public static AudioClip Tone(string name, float frequency, float seconds)
    {
        const int rate = 8000;
        var data = new float[(int)(seconds * rate)];
        for (int i = 0; i < data.Length; i++)
            data[i] = 0.5f * Mathf.Sin(2f * Mathf.PI * frequency * i / rate);
        AudioClip clip = AudioClip.Create(name, data.Length, 1, rate, false);
        clip.SetData(data, 0);
        return clip;
    }

    /// <summary>
    /// Parents the new object first, then adds the components in the order given.
    /// </summary>
    public static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// pairs must alternate field name and value and have an even count, since an odd count makes
    /// pairs[i + 1] throw. It returns target so calls can nest.
    /// </summary>
    public static T Set<T>(T target, params object[] pairs) where T : UnityEngine.Object
    {
        for (int i = 0; i < pairs.Length; i += 2)
            Host.Set(target, (string)pairs[i], pairs[i + 1]);
        return target;
    }
}
