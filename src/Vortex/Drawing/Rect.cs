namespace Vortex.Drawing
{
	/// <summary>
	/// Axis-aligned rectangle given by its edges. Used for regions, paddings and margins (a padding
	/// keeps the width of each side in Left, Top, Right and Bottom).
	/// </summary>
	public struct Rect
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public Rect(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public Rect(Vector2 leftTop, Vector2 rightBottom)
			: this(leftTop.X, leftTop.Y, rightBottom.X, rightBottom.Y)
		{
		}

		public static readonly Rect Empty = new Rect(0, 0, 0, 0);
		public static readonly Rect Unit = new Rect(0, 0, 1, 1);

		/// <summary>
		/// Creates a rectangle from its left-top corner and its size.
		/// </summary>
		public static Rect FromBox(float left, float top, float width, float height)
		{
			return new Rect(left, top, left + width, top + height);
		}

		/// <summary>
		/// Creates a rectangle from its left-top corner and its size.
		/// </summary>
		public static Rect FromBox(Vector2 leftTop, Vector2 size)
		{
			return FromBox(leftTop.X, leftTop.Y, size.X, size.Y);
		}

		/// <summary>
		/// Creates a rectangle of the given size centered on a point.
		/// </summary>
		public static Rect FromPoint(Vector2 center, Vector2 size)
		{
			return FromBox(center - size.Half, size);
		}

		#region Properties

		public float Width
		{
			get { return Right - Left; }
		}

		public float Height
		{
			get { return Bottom - Top; }
		}

		public Vector2 Size
		{
			get { return new Vector2(Width, Height); }
		}

		public float CenterX
		{
			get { return (Left + Right) * 0.5f; }
		}

		public float CenterY
		{
			get { return (Top + Bottom) * 0.5f; }
		}

		public Vector2 Center
		{
			get { return new Vector2(CenterX, CenterY); }
		}

		public Vector2 LeftTop
		{
			get { return new Vector2(Left, Top); }
			set
			{
				Left = value.X;
				Top = value.Y;
			}
		}

		public Vector2 RightTop
		{
			get { return new Vector2(Right, Top); }
		}

		public Vector2 LeftBottom
		{
			get { return new Vector2(Left, Bottom); }
		}

		public Vector2 RightBottom
		{
			get { return new Vector2(Right, Bottom); }
			set
			{
				Right = value.X;
				Bottom = value.Y;
			}
		}

		#endregion

		/// <summary>
		/// Returns this rectangle grown on each side by the width that <paramref name="margin"/> gives it.
		/// </summary>
		public Rect Inflate(Rect margin)
		{
			return new Rect(Left - margin.Left, Top - margin.Top, Right + margin.Right, Bottom + margin.Bottom);
		}

		/// <summary>
		/// Returns this rectangle shrunk on each side by the width that <paramref name="padding"/> gives it.
		/// </summary>
		public Rect Deflate(Rect padding)
		{
			return new Rect(Left + padding.Left, Top + padding.Top, Right - padding.Right, Bottom - padding.Bottom);
		}

		/// <summary>
		/// Returns this rectangle shrunk by <paramref name="size"/>'s X on the left and right, and by its Y
		/// on the top and bottom.
		/// </summary>
		public Rect Deflate(Vector2 size)
		{
			return Deflate(size.X, size.Y);
		}

		/// <summary>
		/// Returns this rectangle shrunk by <paramref name="width"/> on the left and right, and by
		/// <paramref name="height"/> on the top and bottom.
		/// </summary>
		public Rect Deflate(float width, float height)
		{
			return new Rect(Left + width, Top + height, Right - width, Bottom - height);
		}

		/// <summary>
		/// Returns this rectangle with its left and right edges swapped.
		/// </summary>
		public Rect FlipHorizontal()
		{
			return new Rect(Right, Top, Left, Bottom);
		}

		/// <summary>
		/// Returns this rectangle with its top and bottom edges swapped.
		/// </summary>
		public Rect FlipVertical()
		{
			return new Rect(Left, Bottom, Right, Top);
		}

		/// <summary>
		/// Moves a rectangle by an offset.
		/// </summary>
		public static Rect operator +(Rect rect, Vector2 offset)
		{
			return new Rect(rect.Left + offset.X, rect.Top + offset.Y, rect.Right + offset.X, rect.Bottom + offset.Y);
		}

		/// <summary>
		/// Moves a rectangle back by an offset.
		/// </summary>
		public static Rect operator -(Rect rect, Vector2 offset)
		{
			return rect + -offset;
		}

		/// <summary>
		/// Tells whether a point lies inside the rectangle (its left and top edges included).
		/// </summary>
		public bool Contains(Vector2 point)
		{
			return point.X >= Left && point.X < Right && point.Y >= Top && point.Y < Bottom;
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{{0}, {1}, {2}, {3}}}", Left, Top, Right, Bottom);
		}
	}
}
