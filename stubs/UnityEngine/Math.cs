// Stand-in for the Unity engine's maths types (Vector2, Vector3, Quaternion, Color, Mathf, Random,
// AnimationCurve, Gradient): only the members that src/, the other stand-ins and the example call.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float _x, float _y) { x = _x; y = _y; }

		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 up => new Vector2(0, 1);
		public static Vector2 down => new Vector2(0, -1);
		public float sqrMagnitude => x * x + y * y;

		public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) => _a + (_b - _a) * Mathf.Clamp01(_t);
		public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);
		public static Vector2 operator -(Vector2 _a, Vector2 _b) => new Vector2(_a.x - _b.x, _a.y - _b.y);
		public static Vector2 operator *(Vector2 _a, float _d) => new Vector2(_a.x * _d, _a.y * _d);
		public static implicit operator Vector3(Vector2 _v) => new Vector3(_v.x, _v.y, 0);
		public static implicit operator Vector2(Vector3 _v) => new Vector2(_v.x, _v.y);
		public override string ToString() => $"({x:0.###}, {y:0.###})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float _x, float _y, float _z = 0) { x = _x; y = _y; z = _z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

		public static float Dot(Vector3 _a, Vector3 _b) => _a.x * _b.x + _a.y * _b.y + _a.z * _b.z;
		public static Vector3 Cross(Vector3 _a, Vector3 _b) => new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x);
		public static Vector3 Scale(Vector3 _a, Vector3 _b) => new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);
		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) => _a + (_b - _a) * Mathf.Clamp01(_t);

		public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDelta)
		{
			Vector3 delta = _target - _current;
			float distance = delta.magnitude;
			return distance <= _maxDelta || distance == 0 ? _target : _current + delta / distance * _maxDelta;
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
		public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
		public static Vector3 operator *(Vector3 _a, float _d) => new Vector3(_a.x * _d, _a.y * _d, _a.z * _d);
		public static Vector3 operator *(float _d, Vector3 _a) => _a * _d;
		public static Vector3 operator /(Vector3 _a, float _d) => new Vector3(_a.x / _d, _a.y / _d, _a.z / _d);
		public override string ToString() => $"({x:0.###}, {y:0.###}, {z:0.###})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion AngleAxis(float _angle, Vector3 _axis)
		{
			Vector3 n = _axis.normalized;
			double half = _angle * Math.PI / 360;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Inverse(Quaternion _q) => new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);

		public static Quaternion operator *(Quaternion _a, Quaternion _b) => new Quaternion(
			_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
			_a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
			_a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
			_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			var u = new Vector3(_q.x, _q.y, _q.z);
			Vector3 t = 2 * Vector3.Cross(u, _v);
			return _v + _q.w * t + Vector3.Cross(u, t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float _r, float _g, float _b, float _a = 1) { r = _r; g = _g; b = _b; a = _a; }

		public static Color white => new Color(1, 1, 1);
		public static Color black => new Color(0, 0, 0);
		public static Color yellow => new Color(1, 0.92f, 0.016f);

		public static Color Lerp(Color _a, Color _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
		}
		public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
	}

	public static class Mathf
	{
		public static float Clamp(float _value, float _min, float _max) => _value < _min ? _min : _value > _max ? _max : _value;
		public static float Clamp01(float _value) => Clamp(_value, 0, 1);
		public static float Lerp(float _a, float _b, float _t) => _a + (_b - _a) * Clamp01(_t);
		public static float Sign(float _f) => _f >= 0 ? 1 : -1;
		public static int FloorToInt(float _f) => (int)Math.Floor(_f);
		public static bool Approximately(float _a, float _b) =>
			Math.Abs(_b - _a) < Math.Max(1e-6f * Math.Max(Math.Abs(_a), Math.Abs(_b)), float.Epsilon * 8);
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		// The int range excludes max; the float range includes it.
		public static int Range(int _min, int _max) => _max <= _min ? _min : generator.Next(_min, _max);
		public static float Range(float _min, float _max) => _min + (_max - _min) * generator.Next(0, (1 << 24) + 1) / (float)(1 << 24);

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1);
				return v;
			}
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float _time, float _value) { time = _time; value = _value; }
	}

	// Linear between the keys, clamped to the first and last.
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] _keys) { keys = _keys; }

		/// <summary>
		/// Blends linearly here, unlike Unity, which runs a cubic Hermite curve through each key's
		/// tangents; Keyframe(time, value) gives zero tangents there, so keys (0, 0) and (1, 1)
		/// give 0.25 at time 0.25 in this stub but 3·0.25² − 2·0.25³ = 0.15625 in Unity, and both
		/// give 0.5 at time 0.5.
		/// </summary>
		public float Evaluate(float _time)
		{
			if (keys.Length == 0) return 0;
			if (_time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (_time < keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (_time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color _color, float _time) { color = _color; time = _time; }
	}

	public class Gradient
	{
		/// <summary>
		/// Unity's default Gradient has white colour keys at 0 and 1 plus separate alpha keys; this
		/// one has a single white key and no alpha keys.
		/// </summary>
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0) };

		/// <summary>
		/// Alpha here comes from each colour key's own Color.a, while Unity ignores the alpha of
		/// colour keys and takes it from the gradient's alpha keys, so a colour key with a = 0
		/// gives a transparent result only in this stub.
		/// </summary>
		public Color Evaluate(float _time)
		{
			if (_time <= colorKeys[0].time) return colorKeys[0].color;
			for (int i = 1; i < colorKeys.Length; i++)
				if (_time < colorKeys[i].time)
					return Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, (_time - colorKeys[i - 1].time) / (colorKeys[i].time - colorKeys[i - 1].time));
			return colorKeys[colorKeys.Length - 1].color;
		}
	}
}
