// Stand-in for the engine's Random static class (a seeded System.Random behind it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Seed 0 repeats one sequence each run, unlike Unity, which seeds differently at each
        /// start.
        /// </summary>
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        internal static void Reset() { rng = new System.Random(0); }

        // Uniform in [0, 1], both ends included.
        public static float value => rng.Next(0, 16777217) / 16777216f;

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float t = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(t), r * (float)Math.Sin(t), z);
            }
        }

    }
}
