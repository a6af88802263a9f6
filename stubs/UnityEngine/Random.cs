// Stand-in for Unity's UnityEngine.Random (static generator; the same seed gives the same sequence).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // A float in [0, 1], both ends included.
        public static float value => (float)(rng.NextInt64(0, (1L << 24) + 1) / (double)(1 << 24));

        // An int in [min, max); min when the two are equal; swapped when min > max.
        public static int Range(int min, int max)
        {
            if (min > max) (min, max) = (max, min);
            return min == max ? min : rng.Next(min, max);
        }

        // A float in [min, max], both ends included; swapped when min > max.
        public static float Range(float min, float max)
        {
            if (min > max) (min, max) = (max, min);
            return min + (max - min) * value;
        }

        // A random point inside the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = value * 2f * MathF.PI, r = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r);
            }
        }
    }
}
