// Stand-in for the Unity engine: its value types and static helpers, with System.Numerics doing
// the vector and rotation arithmetic.
using System;
using N = System.Numerics;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
        N.Vector3 ToNumerics() { return new N.Vector3(x, y, z); }

        public static Vector3 operator *(Vector3 v, float f) { return From(v.ToNumerics() * f); }
        public static Vector3 operator *(float f, Vector3 v) { return From(v.ToNumerics() * f); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return From(N.Vector3.Lerp(a.ToNumerics(), b.ToNumerics(), Mathf.Clamp01(t)));
        }

    }

    public struct Quaternion {
        N.Quaternion q;
        Quaternion(N.Quaternion q) { this.q = q; }
        public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

        /// <summary>Degrees, applied around z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) {
            const float rad = (float)(Math.PI / 180);
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * rad, x * rad, z * rad));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.q * b.q); }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
            return new Quaternion(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp01(t)));
        }

    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color operator +(Color c, Color d) { return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a); }
        public static Color operator *(Color c, float f) { return new Color(c.r * f, c.g * f, c.b * f, c.a * f); }
    }

    public static class Mathf {
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        internal static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
    }

    public static class Random {
        static readonly System.Random rnd = new System.Random();
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) { return rnd.Next(min, max); }
        /// <summary>
        /// NextDouble never gives 1, so the value here lies in [0, 1), while Unity's Random.value
        /// can also return 1.
        /// </summary>
        public static float value { get { return (float)rnd.NextDouble(); } }
    }

    /// <summary>The frame clock: a fixed 1/60 s a frame.</summary>
    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get { return 1f / 60f; } }
    }

    public static class Debug {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public enum KeyCode { F10, F12 }

    public static class Input {
        internal static System.Collections.Generic.HashSet<string> down = new System.Collections.Generic.HashSet<string>();
        /// <summary>
        /// An unknown key name gives false in this stub, while Unity throws an ArgumentException
        /// for it.
        /// </summary>
        public static bool GetKeyDown(string name) { return down.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }
}
