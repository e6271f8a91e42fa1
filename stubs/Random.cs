// Stand-in for UnityEngine's Random (real pseudo-random numbers; InitState seeds them).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // max is exclusive; min when the range is empty.
        public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }

        // max is inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
