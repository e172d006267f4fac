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
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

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

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-6f) return v.normalized;
                }
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Quaternion rotation
        {
            get
            {
                while (true)
                {
                    var q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float d = Quaternion.Dot(q, q);
                    if (d > 1e-6f && d <= 1f) return Quaternion.Normalize(q);
                }
            }
        }
    }
}
