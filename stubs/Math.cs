// Stand-in for Unity's math (UnityEngine): Vector3, Quaternion, Mathf and Random, the members called.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity vector, rotation, float and random helpers the program calls, written as
    /// plain component formulas.
    /// </summary>
    public struct Vector3(float x, float y, float z)
    {
        public float x = x;
        public float y = y;
        public float z = z;

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion(float x, float y, float z, float w)
    {
        public float x = x;
        public float y = y;
        public float z = z;
        public float w = w;

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Degrees, applied around z, then x, then y, as in Unity.
        public static Quaternion Euler(float x, float y, float z)
        {
            Func<float, float> sin = a => MathF.Sin(a * MathF.PI / 360), cos = a => MathF.Cos(a * MathF.PI / 360);
            return new Quaternion(0, sin(y), 0, cos(y)) * new Quaternion(sin(x), 0, 0, cos(x)) * new Quaternion(0, 0, sin(z), cos(z));
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        // Along the shorter way, t clamped to [0, 1], normalized afterwards.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            var s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t;
            var q = new Quaternion(a.x * (1 - t) + b.x * s, a.y * (1 - t) + b.y * s, a.z * (1 - t) + b.z * s, a.w * (1 - t) + b.w * s);
            var length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI;

        public static float Atan2(float y, float x) => MathF.Atan2(y, x);

        /// <summary>
        /// Uses a fixed tolerance of 1e-6, where Unity scales its tolerance with the larger of the
        /// two magnitudes.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f;
    }

    public static class Random
    {
        private static readonly System.Random _random = new();

        // A float in [min, max].
        public static float Range(float min, float max) => min + _random.NextSingle() * (max - min);

        // An int in [min, max), min when max is not above it.
        public static int Range(int min, int max) => max > min ? _random.Next(min, max) : min;
    }
}
