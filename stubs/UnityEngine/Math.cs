// Stand-in for the Unity engine (not the engine itself): the maths types the game's scripts use,
// computed for real in the engine's conventions (left-handed, Euler order Z, X, Y, degrees).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int n) { return Math.Abs(n); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Clamp(float f, float min, float max) { return f < min ? min : (f > max ? max : f); }
		public static int Clamp(int n, int min, int max) { return n < min ? min : (n > max ? max : n); }
		public static float Clamp01(float f) { return Clamp(f, 0f, 1f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
		public Vector2 normalized { get { Vector2 v = this; v.Normalize(); return v; } }
		public void Normalize() { float m = magnitude; if (m > 1E-05f) { x /= m; y /= m; } else { x = y = 0f; } }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
		public static Vector2 operator *(float f, Vector2 a) { return new Vector2(a.x * f, a.y * f); }
		public static Vector2 operator /(Vector2 a, float f) { return new Vector2(a.x / f, a.y / f); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override bool Equals(object o) { return o is Vector2 v && x == v.x && y == v.y; }
		public override int GetHashCode() { return HashCode.Combine(x, y); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0f; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
		public Vector3 normalized { get { Vector3 v = this; v.Normalize(); return v; } }
		public void Normalize() { float m = magnitude; if (m > 1E-05f) { x /= m; y /= m; z /= m; } else { x = y = z = 0f; } }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator *(float f, Vector3 a) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && x == v.x && y == v.y && z == v.z; }
		public override int GetHashCode() { return HashCode.Combine(x, y, z); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public Vector4(float x, float y, float z) : this(x, y, z, 0f) { }
		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
		public static Vector4 operator *(Vector4 a, float f) { return new Vector4(a.x * f, a.y * f, a.z * f, a.w * f); }
		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }
		static Quaternion AxisAngle(Vector3 vAxis, float fDegrees)
		{
			float fHalf = fDegrees * Mathf.Deg2Rad * 0.5f, fSin = Mathf.Sin(fHalf);
			return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, Mathf.Cos(fHalf));
		}
		/// <summary>Rotation about z, then x, then y, as the engine composes Euler angles.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AxisAngle(Vector3.up, y) * AxisAngle(Vector3.right, x) * AxisAngle(Vector3.forward, z);
		}
		public static Quaternion Euler(Vector3 v) { return Euler(v.x, v.y, v.z); }
		public Vector3 eulerAngles
		{
			get
			{
				// Inverse of Euler(): rotation matrix terms read back in Y-X-Z order.
				float fSinX = 2f * (w * x - y * z);
				float fX, fY, fZ;
				if (Math.Abs(fSinX) > 0.9999f)
				{
					fX = Math.Sign(fSinX) * 90f;
					fY = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z)) * Mathf.Rad2Deg;
					fZ = 0f;
				}
				else
				{
					fX = (float)Math.Asin(fSinX) * Mathf.Rad2Deg;
					fY = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg;
					fZ = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg;
				}
				return new Vector3(Wrap(fX), Wrap(fY), Wrap(fZ));
			}
			set { this = Euler(value); }
		}
		static float Wrap(float f) { f %= 360f; return f < 0f ? f + 360f : f; }
		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
		public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
		static Quaternion Normalized(Quaternion q) { float n = Mathf.Sqrt(Dot(q, q)); return n > 1E-08f ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : identity; }
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float fSign = Dot(a, b) < 0f ? -1f : 1f;
			return Normalized(new Quaternion(a.x + (b.x * fSign - a.x) * t, a.y + (b.y * fSign - a.y) * t, a.z + (b.z * fSign - a.z) * t, a.w + (b.w * fSign - a.w) * t));
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float fDot = Dot(a, b);
			if (fDot < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); fDot = -fDot; }
			if (fDot > 0.9995f) return Lerp(a, b, t);
			float fAngle = (float)Math.Acos(fDot), fSin = Mathf.Sin(fAngle);
			float fA = Mathf.Sin((1f - t) * fAngle) / fSin, fB = Mathf.Sin(t * fAngle) / fSin;
			return new Quaternion(a.x * fA + b.x * fB, a.y * fA + b.y * fB, a.z * fA + b.z * fB, a.w * fA + b.w * fB);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 vQ = new Vector3(q.x, q.y, q.z);
			Vector3 vT = Vector3.Cross(vQ, v) * 2f;
			return v + vT * q.w + Vector3.Cross(vQ, vT);
		}
		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
		public override bool Equals(object o) { return o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w; }
		/// <summary>
		/// No ToString override here, so a quaternion prints as its type name, which comes from
		/// ValueType, unlike Unity, which prints its four components.
		/// </summary>
		public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
	}

	public struct Matrix4x4
	{
		// Column-major as the engine stores it: mRC is row R, column C.
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
		public float this[int nRow, int nColumn]
		{
			get { return this[nRow + nColumn * 4]; }
			set { this[nRow + nColumn * 4] = value; }
		}
		public float this[int i]
		{
			get
			{
				switch (i)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
				}
				throw new IndexOutOfRangeException("Invalid matrix index!");
			}
			set
			{
				switch (i)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}
		public static Matrix4x4 TRS(Vector3 vPos, Quaternion qRot, Vector3 vScale) { Matrix4x4 m = new Matrix4x4(); m.SetTRS(vPos, qRot, vScale); return m; }
		public void SetTRS(Vector3 vPos, Quaternion qRot, Vector3 vScale)
		{
			Vector3 vX = qRot * new Vector3(vScale.x, 0f, 0f), vY = qRot * new Vector3(0f, vScale.y, 0f), vZ = qRot * new Vector3(0f, 0f, vScale.z);
			m00 = vX.x; m10 = vX.y; m20 = vX.z; m30 = 0f;
			m01 = vY.x; m11 = vY.y; m21 = vY.z; m31 = 0f;
			m02 = vZ.x; m12 = vZ.y; m22 = vZ.z; m32 = 0f;
			m03 = vPos.x; m13 = vPos.y; m23 = vPos.z; m33 = 1f;
		}
		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z + m03, m10 * v.x + m11 * v.y + m12 * v.z + m13, m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					float f = 0f;
					for (int k = 0; k < 4; k++) f += a[i, k] * b[k, j];
					r[i, j] = f;
				}
			return r;
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static Color operator *(Color a, float f) { return new Color(a.r * f, a.g * f, a.b * f, a.a * f); }
		public static Color operator *(float f, Color a) { return a * f; }
		public static Color operator /(Color a, float f) { return new Color(a.r / f, a.g / f, a.b / f, a.a / f); }
		/// <summary>
		/// Exact comparison of all four channels, unlike Unity, where == turns both colours into
		/// Vector4 and lets a tiny difference count as equal.
		/// </summary>
		public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }
		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
		public override bool Equals(object o) { return o is Color c && this == c; }
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } set { x = value.x - width * 0.5f; y = value.y - height * 0.5f; } }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
		public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
		public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", center, extents); }
	}

	public struct Ray
	{
		Vector3 m_vDirection;
		public Vector3 origin;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_vDirection = direction.normalized; }
		public Vector3 direction { get { return m_vDirection; } set { m_vDirection = value.normalized; } }
		public Vector3 GetPoint(float fDistance) { return origin + m_vDirection * fDistance; }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
		public Keyframe this[int i] { get { return keys[i]; } }
		/// <summary>Cubic Hermite between the two keys around fTime; clamped before the first and after the last.</summary>
		public float Evaluate(float fTime)
		{
			if (keys.Length == 0) return 0f;
			if (fTime <= keys[0].time) return keys[0].value;
			if (fTime >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 1;
			while (keys[i].time < fTime) i++;
			Keyframe k0 = keys[i - 1], k1 = keys[i];
			float fDt = k1.time - k0.time;
			if (fDt <= 0f) return k1.value;
			float t = (fTime - k0.time) / fDt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * fDt * k0.outTangent
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * fDt * k1.inTangent;
		}
	}

	public static class Random
	{
		static System.Random s_hRandom = new System.Random();
		public static int seed { set { s_hRandom = new System.Random(value); } }
		/// <summary>
		/// NextDouble never returns 1, so value and the float Range never reach their upper end in
		/// this stub, unlike Unity, whose Random.value includes 1.
		/// </summary>
		public static float value { get { return (float)s_hRandom.NextDouble(); } }
		/// <summary>Integers: min inclusive, max exclusive (min when max is not above it). Floats: both inclusive.</summary>
		public static int Range(int min, int max) { return max > min ? s_hRandom.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static Vector2 insideUnitCircle
		{
			get
			{
				float fAngle = value * 2f * Mathf.PI, fRadius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(fAngle) * fRadius, Mathf.Sin(fAngle) * fRadius);
			}
		}
	}
}
