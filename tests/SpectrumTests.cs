using UnityEngine;
using Xunit;

public class SpectrumTests : SceneTest
{
    private AudioSource Source(string name, AudioClip clip)
    {
        AudioSource source = Make(name, null, typeof(SpectrumAnalyzer)).GetComponent<AudioSource>();
        source.clip = clip;
        source.loop = true;
        return source;
    }

    private static float Height(SpectrumVisualizer visualizer, int band)
    {
        LineRenderer line = visualizer.transform.GetChild(band).GetComponent<LineRenderer>();
        return line.GetPosition(0).y - line.GetPosition(1).y;
    }

    private static float TallestBand(SpectrumVisualizer visualizer)
    {
        float tallest = 0f;
        for (int i = 0; i < visualizer.transform.childCount; i++)
        {
            tallest = Mathf.Max(tallest, Height(visualizer, i));
        }
        return tallest;
    }

    [Fact]
    public void BandsFollowTheRegisteredSourcesAndRecolour()
    {
        GameObject band = Make("Band", Prefabs, typeof(LineRenderer));
        band.GetComponent<LineRenderer>().startColor = new Color(1f, 1f, 1f, 0.5f);
        SpectrumVisualizer visualizer = Set(Add<SpectrumVisualizer>("Bands"), "m_VisualBandPrefab", band);
        visualizer.transform.position = new Vector3(5f, 1f, 0f);
        Set(Add<SpectrumManager>("Spectrum"), "m_SpectrumVisualizer", visualizer);
        // Registered in this order, so the silent source is summed after the tone.
        AudioSource tone = Source("Tone", Tone(750f, 1f));
        AudioSource silence = Source("Silence", AudioClip.Create("silence", 8000, 1, 8000, false));
        Play();
        tone.Play();
        silence.Play();
        Seconds(3f);
        Assert.Equal(12, visualizer.transform.childCount);
        // The bands ring this object and face away from it.
        Transform first = visualizer.transform.GetChild(0);
        Assert.True(Vector3.Distance(new Vector3(6f, 1f, 0f), first.position) < 1e-4f);
        Assert.True(Vector3.Distance(new Vector3(1f, 0f, 0f), first.forward) < 1e-4f);
        Assert.True(TallestBand(visualizer) > 1f);
        // Read at the output rate of 48 kHz, 750 Hz is bin 2 of 64 bins of 375 Hz, whatever the clip's rate.
        Assert.Equal(TallestBand(visualizer), Height(visualizer, 2));
        // The tone plays on: only Remove can take it out of the sum.
        Object.Destroy(tone.GetComponent<SpectrumAnalyzer>());
        Seconds(5f);
        Assert.True(tone.isPlaying);
        Assert.True(TallestBand(visualizer) < 0.01f);
        visualizer.SetColor(new Color(1f, 0f, 0f));
        foreach (Transform child in visualizer.transform)
        {
            LineRenderer line = child.GetComponent<LineRenderer>();
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), line.startColor);
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), line.endColor);
        }
        var clear = new Color(0f, 1f, 0f, 0.2f);
        visualizer.SetColor(clear, false);
        Assert.Equal(clear, visualizer.transform.GetChild(0).GetComponent<LineRenderer>().endColor);
    }
}
