// Stand-in for the Unity engine: vectors, colours, maths, random numbers and time.
using System;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public override string ToString() => "(" + x + ", " + y + ")";
    }

    /// <summary>
    /// Equality is exact here; Unity's Vector3 == counts vectors within about 1e-5 of each other as
    /// equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public float sqrMagnitude => x * x + y * y + z * z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static float SqrMagnitude(Vector3 vector) => vector.sqrMagnitude;

        // A step of at most maxDistanceDelta toward target, landing on it when it is that near.
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 way = target - current;
            float distance = (float)Math.Sqrt(way.sqrMagnitude);
            if (distance <= maxDistanceDelta)
            {
                return target;
            }
            float part = maxDistanceDelta / distance;
            return current + new Vector3(way.x * part, way.y * part, way.z * part);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color red => new Color(1, 0, 0, 1);
        /// <summary>
        /// Unity's Color.yellow is (1, 0.92, 0.016, 1), not (1, 1, 0, 1).
        /// </summary>
        public static Color yellow => new Color(1, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color green => new Color(0, 1, 0, 1);
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);

        public static float Round(float f) => (float)Math.Round(f);

        public static float Floor(float f) => (float)Math.Floor(f);

        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static float value => (float)generator.NextDouble();

        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        public static float timeScale = 1;
    }
}
