// A stand-in for the Unity engine, which these machines lack: its vectors, colours and maths, with
// just the members that src/ and the host use.
namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }
		/// <summary>
		/// Any magnitude above zero is normalized here; Unity returns zero when the magnitude is
		/// below 1e-5.
		/// </summary>
		public Vector2 normalized { get { float m = magnitude; return m > 0 ? this * (1 / m) : zero; } }

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
			t = System.Math.Clamp(t, 0, 1);
			return a + (b - a) * t;
		}

		public static float Distance(Vector2 a, Vector2 b) {
			return (a - b).magnitude;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3 normalized {
			get {
				// As in Vector2, only an exact zero gives zero here, while Unity uses a 1e-5
				// threshold.
				float m = (float)System.Math.Sqrt(x * x + y * y + z * z);
				return m > 0 ? new Vector3(x / m, y / m, z / m) : new Vector3(0, 0, 0);
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>Turns about z, then x, then y, by angles in degrees.</summary>
		public static Quaternion Euler(float x, float y, float z) {
			return Half(y, 0, 1, 0) * Half(x, 1, 0, 0) * Half(z, 0, 0, 1);
		}

		private static Quaternion Half(float degrees, float ax, float ay, float az) {
			double half = degrees * System.Math.PI / 360;
			float s = (float)System.Math.Sin(half);
			return new Quaternion(ax * s, ay * s, az * s, (float)System.Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf {
		public const float PI = (float)System.Math.PI;

		public static float Sin(float f) { return (float)System.Math.Sin(f); }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
	}

	public static class Random {
		private static int seedValue;
		private static System.Random generator = new System.Random();

		/// <summary>Setting the seed makes the draws that follow repeatable.</summary>
		public static int seed {
			get { return seedValue; }
			set { seedValue = value; generator = new System.Random(value); }
		}

		/// <summary>An int from min up to, not including, max.</summary>
		public static int Range(int min, int max) {
			return min < max ? generator.Next(min, max) : min;
		}
	}
}
