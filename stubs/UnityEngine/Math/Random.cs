// Stand-in of UnityEngine.Random for running the game without the engine: deterministic System.Random with a fixed seed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        const int DefaultSeed = 12345;
        static System.Random s_Rng = new System.Random(DefaultSeed);

        // Back to the fixed seed (tests call this through Engine.Reset).
        internal static void InternalReset() { s_Rng = new System.Random(DefaultSeed); }

        // [0, 1]
        public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

        // Float: inclusive of both ends. Int: max exclusive (when max < min, the result lies in (max, min]).
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive) return minInclusive + s_Rng.Next(maxExclusive - minInclusive);
            if (maxExclusive < minInclusive) return maxExclusive + 1 + s_Rng.Next(minInclusive - maxExclusive);
            return minInclusive;
        }
    }
}
