// Stand-in for Unity's Mathf (Unity itself cannot be had here): the float maths the scripts call.
namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f)
        {
            return (float)System.Math.Sin(f);
        }

        public static float Cos(float f)
        {
            return (float)System.Math.Cos(f);
        }

        /// <summary>
        /// Internal here, while Unity's Mathf.Sqrt is public; the same holds for Abs and Clamp01
        /// below.
        /// </summary>
        internal static float Sqrt(float f)
        {
            return (float)System.Math.Sqrt(f);
        }

        internal static float Abs(float f)
        {
            return System.Math.Abs(f);
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static int FloorToInt(float f)
        {
            return (int)System.Math.Floor(f);
        }

        internal static float Clamp01(float value)
        {
            return value < 0f ? 0f : value > 1f ? 1f : value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        // Hermite easing between from and to, t clamped to [0, 1].
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = t * t * (3f - 2f * t);
            return from + (to - from) * t;
        }
    }
}
