// Stand-in for the Unity engine: vectors, colours, rotations and the math helpers the scripts call.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = System.Math.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", x, y, z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = System.Math.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString()
        {
            // Trailing zeros are dropped, so white reads RGBA(1, 1, 1, 1), where Unity pads each
            // value to three decimals.
            return string.Format("RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>
        /// Degrees, applied z, then x, then y, as in Unity.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        static Quaternion Axis(float x, float y, float z, float degrees)
        {
            double half = degrees * System.Math.PI / 360;
            float s = (float)System.Math.Sin(half);
            return new Quaternion(x * s, y * s, z * s, (float)System.Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public static class Mathf
    {
        public static float PingPong(float t, float length)
        {
            // For negative t the remainder keeps t's sign, so the result can leave 0..length;
            // Unity wraps t into the cycle first.
            float cycle = t % (2 * length);
            return length - System.Math.Abs(cycle - length);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * System.Math.Clamp(t, 0f, 1f);
        }
    }

    public static class Random
    {
        static readonly System.Random Source = new System.Random();

        /// <summary>
        /// Leaves out max.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : Source.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // Max is never returned, since NextDouble stays below 1; Unity's float Range includes
            // max.
            return min + (float)Source.NextDouble() * (max - min);
        }
    }

    /// <summary>
    /// Has no effect here; in Unity it makes a script run in the editor too.
    /// </summary>
    public class ExecuteInEditModeAttribute : System.Attribute
    {
    }
}
