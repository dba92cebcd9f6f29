using System.Runtime.InteropServices;

namespace Vortex.Drawing
{
	/// <summary>
	/// 32-bit colour with byte components, laid out as Direct3D's D3DCOLOR: 0xAARRGGBB.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ColorU
	{
		public byte B;
		public byte G;
		public byte R;
		public byte A;

		public ColorU(byte r, byte g, byte b)
			: this(r, g, b, 255)
		{
		}

		public ColorU(byte r, byte g, byte b, byte a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		/// <summary>
		/// Creates a colour from another one with a new alpha.
		/// </summary>
		public ColorU(ColorU color, byte a)
			: this(color.R, color.G, color.B, a)
		{
		}

		#region Colors

		/// <summary>
		/// Opaque white: the tint that leaves what it colours as it is.
		/// </summary>
		public static readonly ColorU Blank = new ColorU(255, 255, 255, 255);
		/// <summary>
		/// Fully transparent.
		/// </summary>
		public static readonly ColorU Invisible = new ColorU(0, 0, 0, 0);
		public static readonly ColorU White = new ColorU(255, 255, 255);
		public static readonly ColorU Black = new ColorU(0, 0, 0);
		public static readonly ColorU Red = new ColorU(255, 0, 0);

		#endregion

		/// <summary>
		/// Returns this colour with its alpha multiplied by <paramref name="factor"/> (0 to 1).
		/// </summary>
		public ColorU MultiplyAlpha(float factor)
		{
			return new ColorU(this, (byte)(A * factor));
		}

		/// <summary>
		/// Multiplies every component, alpha included, by <paramref name="factor"/> (0 to 1).
		/// </summary>
		public static ColorU operator *(ColorU color, float factor)
		{
			return new ColorU((byte)(color.R * factor), (byte)(color.G * factor), (byte)(color.B * factor), (byte)(color.A * factor));
		}

		public static bool operator ==(ColorU a, ColorU b)
		{
			return (uint)a == (uint)b;
		}

		public static bool operator !=(ColorU a, ColorU b)
		{
			return (uint)a != (uint)b;
		}

		public override bool Equals(object obj)
		{
			return obj is ColorU && this == (ColorU)obj;
		}

		public override int GetHashCode()
		{
			return (int)(uint)this;
		}

		public static explicit operator uint(ColorU color)
		{
			return (uint)(color.A << 24 | color.R << 16 | color.G << 8 | color.B);
		}

		public static explicit operator ColorU(System.Drawing.Color color)
		{
			return new ColorU(color.R, color.G, color.B, color.A);
		}

		public override string ToString()
		{
			return string.Format("#{0:X8}", (uint)this);
		}
	}
}
