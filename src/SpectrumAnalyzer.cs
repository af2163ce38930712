/*
 * Links this object's AudioSource to the SpectrumManager registry: Awake caches the AudioSource,
 * Start registers this component and OnDestroy removes it, each only when SpectrumManager.Instance
 * exists.
 */
using UnityEngine;

/// <summary>
/// 音频频谱分析组件
/// 将所在的AudioSource注册到SpectrumManager
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SpectrumAnalyzer : MonoBehaviour
{
    private AudioSource m_AudioSource;
    
    /// <summary>
    /// 音频来源
    /// </summary>
    public AudioSource audioSource
    {
        get { return m_AudioSource; }
    }
    
    void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();
    }
    
    void Start()
    {
        // 注册到SpectrumManager
        if (SpectrumManager.Instance != null)
        {
            // Registering in Start, after Awake, means audioSource is already set when the manager
            // receives this component.
            SpectrumManager.Instance.Register(this);
        }
    }
    
    void OnDestroy()
    {
        // 从SpectrumManager移除
        if (SpectrumManager.Instance != null)
        {
            SpectrumManager.Instance.Remove(this);
        }
    }
}
