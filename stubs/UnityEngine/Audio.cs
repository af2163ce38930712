// Stand-in for Unity's AudioClip and AudioSource (Unity itself cannot be had here): no sound is
// played; a playing source's position advances with the frames, and its spectrum is computed from
// the clip's samples.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FFTWindow
    {
        BlackmanHarris = 5
    }

    public class AudioClip : Object
    {
        // Private as in Unity: clips come from Create (or assets), and List<AudioClip> gets no new().
        private AudioClip()
        {
        }

        [SerializeField]
        private int m_Samples;
        [SerializeField]
        private int m_Channels;
        [SerializeField]
        private int m_Frequency;
        // Interleaved: sample i of channel c is at i * channels + c.
        [SerializeField]
        private float[] m_Data = new float[0];

        // The clip holds lengthSamples samples per channel, all silent until SetData.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                m_Samples = lengthSamples,
                m_Channels = channels,
                m_Frequency = frequency,
                m_Data = new float[lengthSamples * channels]
            };
        }

        public float length
        {
            get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
        }

        public int channels
        {
            get { return m_Channels; }
        }

        public int frequency
        {
            get { return m_Frequency; }
        }

        // Writes interleaved data from the sample offsetSamples on, wrapping round past the end.
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                m_Data[(offsetSamples * m_Channels + i) % m_Data.Length] = data[i];
            }
            return true;
        }

        // The sample at index of the channel, wrapping round when loop, else silence outside.
        internal float Sample(int index, int channel, bool loop)
        {
            if (loop && m_Samples > 0)
            {
                index = (index % m_Samples + m_Samples) % m_Samples;
            }
            return index < 0 || index >= m_Samples ? 0f : m_Data[index * m_Channels + channel];
        }
    }

    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> s_Sources = new List<AudioSource>();

        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private bool m_Loop;
        [SerializeField]
        private float m_Volume = 1f;
        [System.NonSerialized]
        private bool m_Playing;
        [System.NonSerialized]
        private bool m_Paused;
        [System.NonSerialized]
        private float m_Time;

        public AudioSource()
        {
            s_Sources.Add(this);
        }

        // Another clip stops the one playing.
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (value != m_Clip)
                {
                    Stop();
                }
                m_Clip = value;
            }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        // The play position in seconds.
        public float time
        {
            get { return m_Time; }
        }

        // False while paused.
        public bool isPlaying
        {
            get { return m_Playing && !m_Paused; }
        }

        private bool Live
        {
            get { return this && enabled && gameObject.activeInHierarchy; }
        }

        // Restarts a playing source; a disabled one cannot play, as in Unity.
        public void Play()
        {
            if (!Live)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null)
            {
                return;
            }
            if (m_Playing)
            {
                m_Time = 0f;
            }
            m_Playing = true;
            m_Paused = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }

        public void Pause()
        {
            m_Paused = m_Playing;
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        // Advances every playing source by a frame: one that does not loop stops at the end of its
        // clip, a looping one wraps round. A source whose object was deactivated or that was
        // disabled has stopped, as in Unity.
        internal static void Advance(float deltaTime)
        {
            s_Sources.RemoveAll(s => s == null);
            foreach (AudioSource s in s_Sources)
            {
                if (!s.m_Playing)
                {
                    continue;
                }
                if (!s.Live || s.m_Clip == null)
                {
                    s.Stop();
                    continue;
                }
                if (s.m_Paused)
                {
                    continue;
                }
                float length = s.m_Clip.length;
                s.m_Time += deltaTime;
                if (s.m_Time < length)
                {
                    continue;
                }
                if (s.m_Loop && length > 0f)
                {
                    s.m_Time %= length;
                }
                else
                {
                    s.Stop();
                }
            }
        }

        // Unity mixes every clip at the output rate (AudioSettings.outputSampleRate, 48000 Hz by
        // default), and its spectrum is taken there.
        private const int OutputSampleRate = 48000;

        // The magnitudes of the spectrum of the 2 * samples.Length samples of the channel around
        // the play position, read at the output rate (so bin k is centred on
        // k * 24000 / samples.Length Hz), windowed, each divided by the window length; zeros when
        // not playing.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int half = samples.Length;
            if (half < 64 || half > 8192 || (half & (half - 1)) != 0)
            {
                Debug.LogError("Length of samples buffer must be a power of two between 64 and 8192.");
                return;
            }
            System.Array.Clear(samples, 0, half);
            if (!isPlaying || !Live || channel < 0 || channel >= m_Clip.channels)
            {
                return;
            }
            int n = 2 * half;
            double[] re = new double[n], im = new double[n];
            // Clip samples per output sample; the clip is read between its samples by linear
            // interpolation.
            double step = (double)m_Clip.frequency / OutputSampleRate;
            double start = m_Time * m_Clip.frequency - half * step;
            for (int i = 0; i < n; i++)
            {
                double w = 1.0;
                if (window == FFTWindow.BlackmanHarris)
                {
                    double a = 2.0 * System.Math.PI * i / (n - 1);
                    w = 0.35875 - 0.48829 * System.Math.Cos(a) + 0.14128 * System.Math.Cos(2 * a) - 0.01168 * System.Math.Cos(3 * a);
                }
                double at = start + i * step;
                int index = (int)System.Math.Floor(at);
                double sample = m_Clip.Sample(index, channel, m_Loop) * (index + 1 - at) + m_Clip.Sample(index + 1, channel, m_Loop) * (at - index);
                re[i] = sample * m_Volume * w;
            }
            Fft(re, im);
            for (int k = 0; k < half; k++)
            {
                samples[k] = (float)(System.Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / n);
            }
        }

        // In-place iterative radix-2 FFT; the length is a power of two.
        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -2.0 * System.Math.PI / len;
                for (int i = 0; i < n; i += len)
                {
                    for (int k = 0; k < len / 2; k++)
                    {
                        double cr = System.Math.Cos(angle * k), ci = System.Math.Sin(angle * k);
                        int p = i + k, q = p + len / 2;
                        double tr = re[q] * cr - im[q] * ci, ti = re[q] * ci + im[q] * cr;
                        re[q] = re[p] - tr;
                        im[q] = im[p] - ti;
                        re[p] += tr;
                        im[p] += ti;
                    }
                }
            }
        }
    }
}
