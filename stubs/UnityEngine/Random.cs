// Stand-in for part of Unity: Random, a seeded pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        /// <summary>Test hook: makes the sequence repeatable.</summary>
        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        /// <summary>A float in [0, 1].</summary>
        public static float value
        {
            get { return (float)s_Random.Next(0, 16777217) / 16777216f; }
        }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max) (min when max &lt;= min).</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Random.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Random.NextDouble() * System.Math.PI * 2.0;
                double radius = System.Math.Sqrt(s_Random.NextDouble());
                return new Vector2((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius));
            }
        }
    }
}
