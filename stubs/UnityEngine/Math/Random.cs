// Stand-in for UnityEngine.Random (Unity is not on this machine): Unity's ranges on top of System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        // Restarts the sequence: the same seed gives the same numbers again.
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // 0..1 with both ends included.
        public static float value
        {
            get { return generator.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }

        // min..max with both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // min..max-1: max is excluded; min when the two are equal. When max < min the result
        // lies in max+1..min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + generator.NextInt64((long)maxExclusive - minInclusive));
            }
            return (int)(minInclusive - generator.NextInt64((long)minInclusive - maxExclusive));
        }
    }
}
