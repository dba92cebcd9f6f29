using System;
using System.Drawing;

namespace Vortex.Drawing
{
	/// <summary>
	/// Two-component float vector: a point, an offset or a size on the canvas.
	/// </summary>
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float value)
		{
			X = value;
			Y = value;
		}

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public Vector2(Point point)
		{
			X = point.X;
			Y = point.Y;
		}

		public Vector2(Size size)
		{
			X = size.Width;
			Y = size.Height;
		}

		#region Constants

		public static readonly Vector2 Zero = new Vector2(0, 0);
		public static readonly Vector2 Unit = new Vector2(1, 1);
		public static readonly Vector2 UnitX = new Vector2(1, 0);
		public static readonly Vector2 UnitY = new Vector2(0, 1);

		#endregion

		/// <summary>
		/// Gets a value indicating whether both components are zero.
		/// </summary>
		public bool IsEmpty
		{
			get { return X == 0 && Y == 0; }
		}

		/// <summary>
		/// Gets the length of this vector.
		/// </summary>
		public float Magnitude
		{
			get { return Length(); }
		}

		/// <summary>
		/// Returns the length of this vector.
		/// </summary>
		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		/// <summary>
		/// Gets the half of this vector.
		/// </summary>
		public Vector2 Half
		{
			get { return new Vector2(X * 0.5f, Y * 0.5f); }
		}

		/// <summary>
		/// Gets this vector pointing the other way.
		/// </summary>
		public Vector2 Negative
		{
			get { return new Vector2(-X, -Y); }
		}

		/// <summary>
		/// Gets this vector with both components rounded down.
		/// </summary>
		public Vector2 Floored
		{
			get { return new Vector2((float)Math.Floor(X), (float)Math.Floor(Y)); }
		}

		public float Dot(Vector2 other)
		{
			return X * other.X + Y * other.Y;
		}

		public Vector3 ToVector3(float z)
		{
			return new Vector3(X, Y, z);
		}

		/// <summary>
		/// Returns the component-wise maximum of two vectors.
		/// </summary>
		public static void Max(ref Vector2 a, ref Vector2 b, out Vector2 result)
		{
			result = new Vector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
		}

		public static void Subtract(ref Vector2 a, ref Vector2 b, out Vector2 result)
		{
			result.X = a.X - b.X;
			result.Y = a.Y - b.Y;
		}

		#region Operators

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2 operator -(Vector2 a)
		{
			return new Vector2(-a.X, -a.Y);
		}

		public static Vector2 operator *(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X * b.X, a.Y * b.Y);
		}

		public static Vector2 operator *(Vector2 a, float factor)
		{
			return new Vector2(a.X * factor, a.Y * factor);
		}

		public static Vector2 operator *(float factor, Vector2 a)
		{
			return new Vector2(a.X * factor, a.Y * factor);
		}

		public static Vector2 operator /(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X / b.X, a.Y / b.Y);
		}

		public static Vector2 operator /(Vector2 a, float divider)
		{
			return new Vector2(a.X / divider, a.Y / divider);
		}

		public static bool operator ==(Vector2 a, Vector2 b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Vector2 a, Vector2 b)
		{
			return !(a == b);
		}

		public static implicit operator Vector2(Size size)
		{
			return new Vector2(size);
		}

		public static implicit operator Vector2(Point point)
		{
			return new Vector2(point);
		}

		#endregion

		public override bool Equals(object obj)
		{
			return obj is Vector2 && this == (Vector2)obj;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() << 1);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}", X, Y);
		}
	}
}
