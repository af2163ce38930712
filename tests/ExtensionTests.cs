/*
 * Checks the shared extension methods and helpers by calling each one directly on small values and
 * comparing exact results. Most tests need no running scene. Only the Singleton test calls Play,
 * and it steps a frame so a destroyed instance is gone before Instance is read again.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The public helper calls: colour, string, texture, array and list extensions, GetOrAddComponent,
/// Singleton and the motion graph asset.
/// </summary>
public class ExtensionTests : SceneTest
{
    /// <summary>
    /// An empty subclass gives Singleton a concrete type to find in the scene or create.
    /// </summary>
    private class Jukebox : Singleton<Jukebox>
    {
    }

    [Fact]
    public void ColoursPackAsRrggbbaa()
    {
        Assert.Equal(0xFF0000FFL, new Color(1f, 0f, 0f, 1f).HexValue());
        // each channel is floored after scaling by 255
        Assert.Equal(0x7F3FFF00L, new Color(0.5f, 0.25f, 1f, 0f).HexValue());
        Assert.Equal("000000FF", new Color(0f, 0f, 0f, 1f).HexValueString());
        Assert.Equal("7F3FFF00", new Color(0.5f, 0.25f, 1f, 0f).HexValueString());
    }

    [Fact]
    public void StringsGiveTheirUtf16Bytes()
    {
        // Encoding.Unicode is little-endian UTF-16, so each of these four characters becomes two
        // bytes, eight in all.
        Assert.Equal(Encoding.Unicode.GetBytes("ab\u00e9\u20ac"), "ab\u00e9\u20ac".ToBytes());
        Assert.Empty("".ToBytes());
    }

    [Fact]
    public void TextureFlattensToOneColour()
    {
        var texture = new Texture2D(3, 2);
        texture.FlattenToColor(new Color(0.2f, 0.4f, 0.6f, 1f));
        Assert.All(texture.GetPixels(), pixel => Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), pixel));
    }

    [Fact]
    public void ArraysFillResizeAndSplit()
    {
        int[] numbers = { 1, 2, 3, 4 };
        // Fill with a start index fills from that index to the end. A start equal to the length
        // changes nothing, and no start fills the whole array.
        numbers.Fill(7, 2);
        Assert.Equal(new[] { 1, 2, 7, 7 }, numbers);
        numbers.Fill(9, 4);
        Assert.Equal(new[] { 1, 2, 7, 7 }, numbers);
        numbers.Fill(0);
        Assert.Equal(new int[4], numbers);

        string[] names = null;
        // Resize on a null array creates it. Growing keeps the existing items and fills only the
        // new slots with the given value; shrinking keeps the first items.
        SystemArrayExtensions.Resize(ref names, 2, "x");
        Assert.Equal(new[] { "x", "x" }, names);
        names[0] = "a";
        SystemArrayExtensions.Resize(ref names, 4, "y");
        Assert.Equal(new[] { "a", "x", "y", "y" }, names);
        SystemArrayExtensions.Resize(ref names, 1, "z");
        Assert.Equal(new[] { "a" }, names);

        // Split puts the first n items in left and the rest in right. An n beyond the length puts
        // everything in left and leaves right empty.
        new[] { 'a', 'b', 'c', 'd' }.Split(2, out char[] left, out char[] right);
        Assert.Equal(new[] { 'a', 'b' }, left);
        Assert.Equal(new[] { 'c', 'd' }, right);
        new[] { 'a', 'b' }.Split(5, out left, out right);
        Assert.Equal(new[] { 'a', 'b' }, left);
        Assert.Empty(right);
    }

    [Fact]
    public void ListsRoundTripThroughJsonAndResize()
    {
        var points = new List<Vector3> { new Vector3(1f, 2f, 3f), new Vector3(-1f, 0.5f, 0f) };
        var read = new List<Vector3> { Vector3.one };
        // FromJson replaces the list's contents, so the Vector3.one already in read is gone.
        read.FromJson(points.ToJson());
        Assert.Equal(points, read);
        ((List<Vector3>)null).FromJson(points.ToJson());

        // the new() overload adds a fresh item for each slot
        var wrappers = new List<TrackNode.ListWrapper>();
        wrappers.Resize(3);
        Assert.Equal(3, wrappers.Count);
        Assert.NotSame(wrappers[0], wrappers[2]);
        wrappers.Resize(1);
        Assert.Single(wrappers);

        // the other adds copies of the element given, or the default
        var shared = new TrackNode.ListWrapper();
        wrappers.Resize(3, shared);
        Assert.Same(wrappers[1], wrappers[2]);
        var clips = new List<AudioClip> { Tone(440f, 0.1f) };
        clips.Resize(3);
        // Missing slots in a list of AudioClip are filled with null.
        Assert.Equal(new AudioClip[] { clips[0], null, null }, clips);
        clips.Resize(0);
        Assert.Empty(clips);
    }

    [Fact]
    public void GetOrAddComponentAddsOnlyWhatIsMissing()
    {
        var lamp = Add<Light>("Lamp");
        // Called on a Transform, it finds the Light already on the same object instead of adding
        // another.
        Assert.Same(lamp, lamp.transform.GetOrAddComponent<Light>());
        var filter = lamp.GetOrAddComponent<MeshFilter>();
        Assert.NotNull(filter);
        Assert.Same(filter, lamp.GetOrAddComponent<MeshFilter>());
    }

    [Fact]
    public void SingletonIsTheSceneOneOrANewOne()
    {
        var jukebox = Add<Jukebox>("Music");
        Play();
        Assert.Same(jukebox, Jukebox.Instance);

        UnityEngine.Object.Destroy(jukebox.gameObject);
        Frames(1);
        // After the scene instance is destroyed, Instance builds a new object named after the type
        // and returns that same object on later reads.
        Jukebox made = Jukebox.Instance;
        Assert.NotSame(jukebox, made);
        Assert.Equal("Jukebox", made.name);
        Assert.Same(made, Jukebox.Instance);
    }

    [Fact]
    public void MotionGraphsKeepPointsApartAndTellPulseFromStreak()
    {
        var graph = ScriptableObject.CreateInstance<MotionGraphDefinition>();
        Assert.False(graph.IsPulseNote() || graph.IsStreakNote());
        Assert.True(graph.AddNewPoint(Vector3.zero, 0f, 1f));
        // One point makes a pulse note, and two or more make a streak.
        Assert.True(graph.IsPulseNote());
        Assert.True(graph.AddNewPoint(new Vector3(1f, 0f, 0f), 0.5f, 1f));
        // closer than the minimum to the first point, though not to the last
        Assert.False(graph.AddNewPoint(new Vector3(-0.5f, 0f, 0f), 1f, 1f));
        Assert.True(graph.IsStreakNote() && !graph.IsPulseNote());
        Assert.Equal(0.5f, graph.points[1].frameTime);

        // Points added from an array are kept even when close together: (0,0,0) repeats the first
        // point, yet the count still goes from 2 to 4, and each new point has frameTime 0.
        graph.AddPointsFromArray(new[] { Vector3.zero, new Vector3(0f, 0.1f, 0f) });
        Assert.Equal(4, graph.points.Count);
        Assert.True(graph.points[3].point == new Vector3(0f, 0.1f, 0f));
        Assert.Equal(0f, graph.points[3].frameTime);
    }
}
