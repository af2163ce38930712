// Stand-in for Unity's Random (Unity itself cannot be had here): one seeded generator.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)(s_Random.Next(0x1000001) / (double)0x1000000);
        }

        // The maximum excluded, as Unity (min when they are equal; swapped ends if max < min).
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return s_Random.Next(minInclusive, maxExclusive);
            return minInclusive > maxExclusive ? s_Random.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.x * v.x + v.y * v.y + v.z * v.z <= 1f)
                        return v;
                }
            }
        }
    }
}
