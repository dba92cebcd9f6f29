using System;
using System.Globalization;

namespace Vortex.Drawing
{
	/// <summary>
	/// Converts string value to specific vector or color value
	/// </summary>
	public static class StringValueConverter
	{
		/// <summary>
		/// Gets 2D vector value from string value
		/// </summary>
		/// <param name="value">Value to parse from</param>
		/// <returns>2D vector value from string value</returns>
		/// <remarks>
		/// Expected value is in form "FLOAT_VALUE_X, FLOAT_VALUE_Y" (i.e. "0.5, 1.5").
		/// </remarks>
		public static Vector2 GetVector2(string value)
		{
			if (null == value)
			{
				throw new ArgumentNullException("value");
			}
			// Empty entries are dropped, so "1,,2" still yields two parts; a missing component is
			// not read as zero.
			string[] parts = value.Split(COMPONENT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
			// Any other count, including an empty or blank string, is rejected here; a component
			// that is not a number makes Single.Parse throw a FormatException instead.
			if (parts.Length == 2)
			{
				return new Vector2(
					Single.Parse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture),
					Single.Parse(parts[1], NumberStyles.Number, CultureInfo.InvariantCulture));
			}
			else
			{
				throw new StringConverterException(value, typeof(Vector2));
			}
		}

		/// <summary>
		/// Gets 3D vector value from string value
		/// </summary>
		/// <param name="value">Value to parse from</param>
		/// <returns>3D vector value from string value</returns>
		/// <remarks>
		/// Expected value is in form "FLOAT_VALUE_X, FLOAT_VALUE_Y, FLOAT_VALUE_Z" (i.e. "0.5, 1.5, 2.5").
		/// </remarks>
		public static Vector3 GetVector3(string value)
		{
			if (null == value)
			{
				throw new ArgumentNullException("value");
			}
			string[] parts = value.Split(COMPONENT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
			// Exactly three components are required; "1, 2" or "1, 2, 3, 4" throw
			// StringConverterException.
			if (parts.Length == 3)
			{
				return new Vector3(
					Single.Parse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture),
					Single.Parse(parts[1], NumberStyles.Number, CultureInfo.InvariantCulture),
					Single.Parse(parts[2], NumberStyles.Number, CultureInfo.InvariantCulture));
			}
			else
			{
				throw new StringConverterException(value, typeof(Vector3));
			}
		}

		/// <summary>
		/// Gets rectangle value from string value
		/// </summary>
		/// <param name="value">Value to parse from</param>
		/// <returns>Rectangle value from string value</returns>
		/// <remarks>
		/// Expected value is in form of "LEFT, TOP, RIGHT, BOTTOM" or "X, Y: WIDTH, HEIGHT".
		/// </remarks>
		public static Rect GetRect(string value)
		{
			if (null == value)
			{
				throw new ArgumentNullException("value");
			}
			// The position must be greater than zero, so a string that begins with ':' falls
			// through to the four-component form.
			if (value.IndexOf(PART_SEPARATOR[0]) > 0)
			{
				string[] parts = value.Split(PART_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					// FromBox takes a corner and a size, e.g. "10, 20: 30, 40" gives a rectangle
					// at (10, 20) that is 30 wide and 40 high.
					return Rect.FromBox(GetVector2(parts[0]), GetVector2(parts[1]));
				}
				catch (Exception)
				{
					// Any failure in the "X, Y: WIDTH, HEIGHT" form, including a missing second
					// part, is reported as a conversion failure for Rect.
					throw new StringConverterException(value, typeof(Rect));
				}
			}
			else
			{
				// Without ':' the four values go straight to the Rect constructor in the order
				// LEFT, TOP, RIGHT, BOTTOM.
				string[] parts = value.Split(COMPONENT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 4)
				{
					return new Rect(
						Single.Parse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture),
						Single.Parse(parts[1], NumberStyles.Number, CultureInfo.InvariantCulture),
						Single.Parse(parts[2], NumberStyles.Number, CultureInfo.InvariantCulture),
						Single.Parse(parts[3], NumberStyles.Number, CultureInfo.InvariantCulture));
				}
				else
				{
					throw new StringConverterException(value, typeof(Rect));
				}
			}
		}

		/// <summary>
		/// Gets 32-bit color value from string value
		/// </summary>
		/// <param name="value">Value to parse from</param>
		/// <returns>32-bit color value from string value</returns>
		/// <remarks>
		/// Supported formats are:\n
		/// * #[ARGB] string with 3, 4, 6 or 8 hex digits\n
		/// * R,G,B string with 3 color component byte values\n
		/// * R,G,B,A string with 4 color component byte values\n
		/// * Predefined color component name (i.e. "BLUE", "RED", "LIME", etc)
		/// </remarks>
		public static ColorU GetColorU(string value)
		{
			if (null == value)
			{
				throw new ArgumentNullException("value");
			}
			// The untrimmed input is kept so that error messages show the string exactly as the
			// caller passed it.
			string savedvalue = value;
			value = value.Trim();
			if (value.StartsWith("#"))
			{
				value = value.Substring(1);
				int vcount = value.Length;
				byte lr = 255, lg = 255, lb = 255, la = 255;
				// Short forms read from the end, so in the 4-digit form the first digit is alpha
				// and the last three are R, G, B.
				if (vcount == 3 || vcount == 4)
				{
					int ir = Int32.Parse(value.Substring(vcount - 3, 1), NumberStyles.HexNumber);
					int ig = Int32.Parse(value.Substring(vcount - 2, 1), NumberStyles.HexNumber);
					int ib = Int32.Parse(value.Substring(vcount - 1, 1), NumberStyles.HexNumber);
					// A single hex digit is repeated into both nibbles, e.g. 0xA becomes 0xAA
					// (170), so "#F00" is the same as "#FF0000".
					lr = (byte)((ir << 4) | ir);
					lg = (byte)((ig << 4) | ig);
					lb = (byte)((ib << 4) | ib);
					if (vcount == 4)
					{
						int ia = Int32.Parse(value.Substring(0, 1), NumberStyles.HexNumber);
						la = (byte)((ia << 4) | ia);
					}
				}
				else if (vcount == 6 || vcount == 8)
				{
					// In the 8-digit form the leading two digits are alpha; without them alpha
					// keeps its default of 255.
					lr = Byte.Parse(value.Substring(vcount - 6, 2), NumberStyles.HexNumber);
					lg = Byte.Parse(value.Substring(vcount - 4, 2), NumberStyles.HexNumber);
					lb = Byte.Parse(value.Substring(vcount - 2, 2), NumberStyles.HexNumber);
					if (vcount == 8)
					{
						la = Byte.Parse(value.Substring(0, 2), NumberStyles.HexNumber);
					}
				}
				else
				{
					throw new StringConverterException(savedvalue, typeof(ColorU));
				}
				return new ColorU(lr, lg, lb, la);
			}
			else
			{
				// Decimal components are parsed as bytes, so a value outside 0 to 255 throws an
				// OverflowException rather than being clamped.
				string[] parts = value.Split(COMPONENT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 3)
				{
					return new ColorU(
						Byte.Parse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture),
						Byte.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture),
						Byte.Parse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture));
				}
				else if (parts.Length == 4)
				{
					return new ColorU(
						Byte.Parse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture),
						Byte.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture),
						Byte.Parse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture),
						Byte.Parse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture));
				}
				else
				{
					// FromName does not throw for an unknown name; it returns a colour whose ARGB
					// is zero, which is tested next.
					System.Drawing.Color sysColor = System.Drawing.Color.FromName(value);
					// A name that maps to ARGB zero, such as a fully transparent black, is treated
					// the same as an unknown name and rejected.
					if (sysColor.ToArgb() != 0)
					{
						return (ColorU)sysColor; // System color names parsed with .NET functions
					}
					throw new StringConverterException(savedvalue, typeof(ColorU));
				}
			}
		}

		/// <summary>
		/// Split takes a char array, so the separators are kept as shared static arrays.
		/// </summary>
		private static char[] COMPONENT_SEPARATOR = new char[1] { ',' };
		private static char[] PART_SEPARATOR = new char[1] { ':' };
	}
}
