// A plain stand-in for the Unity engine (its 4.x API), not Unity itself: vectors, rotations, colours
// and random numbers, with System.Numerics underneath.
using System;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
    internal N.Vector3 v => new N.Vector3(x, y, z);

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 right => new Vector3(1, 0, 0);

    public float magnitude => v.Length();
    public float sqrMagnitude => v.LengthSquared();
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.v + b.v);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.v - b.v);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.v * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.v / d);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    // Turns current toward target by at most maxRadiansDelta (about any perpendicular axis when they
    // are opposite) while its length moves toward target's by at most maxMagnitudeDelta.
    public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
    {
        float from = current.magnitude, to = target.magnitude;
        float length = from + Math.Clamp(to - from, -maxMagnitudeDelta, maxMagnitudeDelta);
        N.Vector3 a = current.normalized.v, b = target.normalized.v;
        if (MathF.Acos(Math.Clamp(N.Vector3.Dot(a, b), -1, 1)) <= maxRadiansDelta) return new Vector3(b) * length;
        N.Vector3 axis = N.Vector3.Cross(a, b);
        if (axis.LengthSquared() < 1e-8f) axis = N.Vector3.Cross(a, MathF.Abs(a.Y) < .9f ? N.Vector3.UnitY : N.Vector3.UnitX);
        N.Quaternion turn = N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), maxRadiansDelta);
        return new Vector3(N.Vector3.Transform(a, turn)) * length;
    }

    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Quaternion
{
    internal N.Quaternion q;

    internal Quaternion(N.Quaternion q) { this.q = q; }

    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

    // Unity's order: z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp01(t)));

    // a * b turns by b, then by a.
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
    public static Vector3 operator *(Quaternion r, Vector3 v) => new Vector3(N.Vector3.Transform(v.v, r.q));
}

public struct Matrix4x4
{
    internal N.Matrix4x4 m;

    public static Matrix4x4 identity => new Matrix4x4 { m = N.Matrix4x4.Identity };

    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4
    {
        m = N.Matrix4x4.CreateScale(s.v) * N.Matrix4x4.CreateFromQuaternion(q.q) * N.Matrix4x4.CreateTranslation(pos.v)
    };

    public Vector3 MultiplyPoint(Vector3 point) => new Vector3(N.Vector3.Transform(point.v, m));
    public Vector3 MultiplyVector(Vector3 vector) => new Vector3(N.Vector3.TransformNormal(vector.v, m));
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new Color(1, 1, 1);
    public static Color black => new Color(0, 0, 0);
    public static Color gray => new Color(.5f, .5f, .5f);
    public static Color yellow => new Color(1, .92f, .016f);
    public static Color green => new Color(0, 1, 0);

    public static Color operator *(Color c, float f) => new Color(c.r * f, c.g * f, c.b * f, c.a * f);
    public static Color operator *(Color c, Color d) => new Color(c.r * d.r, c.g * d.g, c.b * d.b, c.a * d.a);

    public static Color Lerp(Color c, Color d, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
    }

    public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;

    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

    public static float SmoothStep(float from, float to, float t)
    {
        t = Clamp01(t);
        t = -2 * t * t * t + 3 * t * t;
        return to * t + from * (1 - t);
    }
}

public static class Random
{
    /// <summary>
    /// Created without a seed, and this stub offers none to set, unlike Unity's Random.seed; each
    /// run draws different numbers.
    /// </summary>
    static readonly System.Random random = new System.Random();

    // max is excluded.
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + value * (max - min);
    /// <summary>
    /// NextDouble never returns 1, so value never reaches 1 and float Range never returns max;
    /// Unity's Random.value and float Random.Range include both ends.
    /// </summary>
    public static float value => (float)random.NextDouble();

    public static Vector3 onUnitSphere
    {
        get
        {
            float y = Range(-1f, 1f), angle = Range(0, 2 * MathF.PI), r = MathF.Sqrt(1 - y * y);
            return new Vector3(r * MathF.Cos(angle), y, r * MathF.Sin(angle));
        }
    }
}
