using System;

namespace Vortex.Drawing
{
	/// <summary>
	/// Affine 2D transform. A point (x, y) goes to (M11 * x + M12 * y + TX, M21 * x + M22 * y + TY).
	/// A product A * B applies A first, then B.
	/// </summary>
	public struct Transform2D
	{
		public float M11;
		public float M12;
		public float M21;
		public float M22;
		public float TX;
		public float TY;

		public Transform2D(float m11, float m12, float m21, float m22, float tx, float ty)
		{
			M11 = m11;
			M12 = m12;
			M21 = m21;
			M22 = m22;
			TX = tx;
			TY = ty;
		}

		/// <summary>
		/// The transform that leaves every point where it is.
		/// </summary>
		public static readonly Transform2D Identity = new Transform2D(1, 0, 0, 1, 0, 0);

		/// <summary>
		/// An empty transform changes nothing: the same as <see cref="Identity"/>.
		/// </summary>
		public static readonly Transform2D Empty = Identity;

		/// <summary>
		/// Gets a value indicating whether this transform leaves every point where it is.
		/// </summary>
		public bool IsEmpty
		{
			get { return M11 == 1 && M12 == 0 && M21 == 0 && M22 == 1 && TX == 0 && TY == 0; }
		}

		#region Factory methods

		public static void CreateTranslation(ref Vector2 offset, out Transform2D result)
		{
			result = new Transform2D(1, 0, 0, 1, offset.X, offset.Y);
		}

		public static void CreateRotation(float angle, out Transform2D result)
		{
			float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
			result = new Transform2D(cos, -sin, sin, cos, 0, 0);
		}

		/// <summary>
		/// Creates a rotation about the given origin.
		/// </summary>
		public static void CreateRotation(float angle, ref Vector2 origin, out Transform2D result)
		{
			CreateRotation(angle, out result);
			result.TX = origin.X - (result.M11 * origin.X + result.M12 * origin.Y);
			result.TY = origin.Y - (result.M21 * origin.X + result.M22 * origin.Y);
		}

		public static void CreateScaling(ref Vector2 factor, out Transform2D result)
		{
			result = new Transform2D(factor.X, 0, 0, factor.Y, 0, 0);
		}

		/// <summary>
		/// Creates a scaling that keeps the given origin in place.
		/// </summary>
		public static void CreateScaling(ref Vector2 factor, ref Vector2 origin, out Transform2D result)
		{
			result = new Transform2D(factor.X, 0, 0, factor.Y, origin.X * (1 - factor.X), origin.Y * (1 - factor.Y));
		}

		#endregion

		/// <summary>
		/// Combines two transforms: the result applies <paramref name="first"/>, then <paramref name="second"/>.
		/// </summary>
		public static void Multiply(ref Transform2D first, ref Transform2D second, out Transform2D result)
		{
			result = new Transform2D(
				second.M11 * first.M11 + second.M12 * first.M21,
				second.M11 * first.M12 + second.M12 * first.M22,
				second.M21 * first.M11 + second.M22 * first.M21,
				second.M21 * first.M12 + second.M22 * first.M22,
				second.M11 * first.TX + second.M12 * first.TY + second.TX,
				second.M21 * first.TX + second.M22 * first.TY + second.TY);
		}

		/// <summary>
		/// Transforms a point.
		/// </summary>
		public static void Multiply(ref Transform2D transform, ref Vector2 point, out Vector2 result)
		{
			float x = point.X, y = point.Y;
			result.X = transform.M11 * x + transform.M12 * y + transform.TX;
			result.Y = transform.M21 * x + transform.M22 * y + transform.TY;
		}

		public static Transform2D operator *(Transform2D first, Transform2D second)
		{
			Transform2D result;
			Multiply(ref first, ref second, out result);
			return result;
		}

		/// <summary>
		/// Transforms a point by the inverse of this transform: the point that this transform takes
		/// to <paramref name="point"/>.
		/// </summary>
		public Vector2 ReverseMultiply(Vector2 point)
		{
			float det = M11 * M22 - M12 * M21;
			float x = point.X - TX, y = point.Y - TY;
			return new Vector2((M22 * x - M12 * y) / det, (M11 * y - M21 * x) / det);
		}
	}
}
