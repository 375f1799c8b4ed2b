// Stand-in for Unity's math value types (Vector2, Vector3, Quaternion, Color, Mathf, Random, Bounds).
// A plain stand-in written for this project, not Unity: 2D is enough, rotations are about z.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 down => new Vector2(0, -1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		/// <summary>
		/// Unlike Unity, where Equals compares the components exactly, this stub's Equals uses the
		/// approximate == (distance under 1e-5), so two nearly equal vectors count as equal keys in
		/// a dictionary or set.
		/// </summary>
		public override bool Equals(object o) => o is Vector2 v && v == this;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2;
		public override string ToString() => $"({x:F1}, {y:F1})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 down => new Vector3(0, -1, 0);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
		{
			float vx = velocity.x, vy = velocity.y, vz = velocity.z;
			Vector3 r = new Vector3(Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime), Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime), Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime));
			velocity = new Vector3(vx, vy, vz);
			return r;
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		/// <summary>
		/// Same as Vector2: unlike Unity's exact Equals, this stub's Equals uses the approximate
		/// ==, so vectors that differ by less than 1e-5 compare equal.
		/// </summary>
		public override bool Equals(object o) => o is Vector3 v && v == this;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		// Only rotations about z are kept; a zero quaternion reads as no rotation.
		public static Quaternion Euler(float x, float y, float z) { double r = z * Math.PI / 360; return new Quaternion(0, 0, (float)Math.Sin(r), (float)Math.Cos(r)); }
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public Vector3 eulerAngles => new Vector3(0, 0, Mathf.Repeat((float)(Math.Atan2(z, w) * 360 / Math.PI), 360));
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			double r = q.eulerAngles.z * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
			return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color white => new Color(1, 1, 1, 1);
		public static Color black => new Color(0, 0, 0, 1);
		public static Color clear => new Color(0, 0, 0, 0);
		public static Color red => new Color(1, 0, 0, 1);
		public static Color green => new Color(0, 1, 0, 1);
		public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1);
		public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
		public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		public static bool operator ==(Color p, Color q) => Math.Abs(p.r - q.r) + Math.Abs(p.g - q.g) + Math.Abs(p.b - q.b) + Math.Abs(p.a - q.a) < 1e-4f;
		public static bool operator !=(Color p, Color q) => !(p == q);
		/// <summary>
		/// Unity's Color.Equals compares the channels exactly, but this stub's Equals uses its
		/// approximate ==, so colours whose channels differ in total by under 1e-4 count as equal.
		/// </summary>
		public override bool Equals(object o) => o is Color c && c == this;
		public override int GetHashCode() => r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode();
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size * 0.5f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		/// <summary>
		/// Only x and y are tested, so any z passes; Unity's Bounds.Contains also checks z. For
		/// example, a point at z = -10 lies inside bounds centred at z = 0 here.
		/// </summary>
		public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
		/// <summary>
		/// Overlap is tested on x and y only, so boxes apart only in z still intersect; Unity's
		/// Bounds.Intersects also compares z.
		/// </summary>
		public bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y;
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI, Infinity = float.PositiveInfinity;
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
		public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
		public static float DeltaAngle(float current, float target) { float d = Repeat(target - current, 360); return d > 180 ? d - 360 : d; }
		public static float MoveTowards(float a, float b, float d) => Math.Abs(b - a) <= d ? b : a + Sign(b - a) * d;
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime)
		{
			float deltaTime = Time.deltaTime;
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime, x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target, temp = (velocity + omega * change) * deltaTime;
			velocity = (velocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (target - current > 0f == output > target) { output = target; velocity = 0; }
			return output;
		}
	}

	public static class Random
	{
		internal static System.Random rng = new System.Random();
		public static float value => (float)rng.NextDouble();
		/// <summary>
		/// NextDouble never returns 1, so the result never reaches max; Unity's float Random.Range
		/// can return max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static Vector2 insideUnitCircle { get { double a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a))); } }
	}
}
