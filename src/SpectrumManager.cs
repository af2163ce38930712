/*
 * Each frame adds up, bin by bin, the spectra of every registered analyzer's audio source and
 * hands the sum to the visualizer. Analyzers join and leave through Register and Remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音频频谱管理器
/// 汇总所有注册的SpectrumAnalyzer的频谱，交给SpectrumVisualizer
/// </summary>
public class SpectrumManager : MonoBehaviour
{
    public static SpectrumManager Instance = null;

    [SerializeField]
    private SpectrumVisualizer m_SpectrumVisualizer;

    /// <summary>
    /// 采样数：2的幂，不小于64，也不少于频带数
    /// </summary>
    [SerializeField]
    private int m_Samples = 64;

    private List<SpectrumAnalyzer> m_Analyzers = new List<SpectrumAnalyzer>();
    private float[] m_Spectrum;
    private float[] m_Buffer;

    void Awake()
    {
        Instance = this;
        // Both arrays are sized once here, so m_Samples must be set before Awake.
        m_Spectrum = new float[m_Samples];
        m_Buffer = new float[m_Samples];
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void Register(SpectrumAnalyzer analyzer)
    {
        // A repeated Register is ignored, so no source is counted twice.
        if (!m_Analyzers.Contains(analyzer))
        {
            m_Analyzers.Add(analyzer);
        }
    }

    public void Remove(SpectrumAnalyzer analyzer)
    {
        m_Analyzers.Remove(analyzer);
    }

    void Update()
    {
        // 每帧把所有音频来源的频谱相加
        Array.Clear(m_Spectrum, 0, m_Spectrum.Length);
        foreach (SpectrumAnalyzer analyzer in m_Analyzers)
        {
            analyzer.audioSource.GetSpectrumData(m_Buffer, 0, FFTWindow.BlackmanHarris);
            for (int i = 0; i < m_Samples; i++)
            {
                m_Spectrum[i] += m_Buffer[i];
            }
        }

        // The same array is passed every frame and cleared at the start of the next one; with no
        // analyzers it is all zeros.
        m_SpectrumVisualizer.UpdateVisuals(m_Spectrum);
    }
}
