using System.Drawing;
using PixelFormat = Vortex.Interop.Direct3D.PixelFormat;
using BitmapFormat = System.Drawing.Imaging.PixelFormat;

namespace Vortex.Drawing
{
	/// <summary>
	/// Matches the pixel formats of bitmaps with those of surfaces.
	/// </summary>
	internal static class ImageHelper
	{
		private static readonly BitmapFormat[] BITMAP_FORMATS =
		{
			BitmapFormat.Format32bppArgb, BitmapFormat.Format32bppRgb, BitmapFormat.Format24bppRgb,
			BitmapFormat.Format16bppRgb565, BitmapFormat.Format16bppRgb555, BitmapFormat.Format16bppArgb1555
		};

		private static readonly PixelFormat[] SURFACE_FORMATS =
		{
			PixelFormat.A8R8G8B8, PixelFormat.X8R8G8B8, PixelFormat.R8G8B8,
			PixelFormat.R5G6B5, PixelFormat.X1R5G5B5, PixelFormat.A1R5G5B5
		};

		/// <summary>
		/// The surface format whose pixels a bitmap format holds byte for byte, or Unknown.
		/// </summary>
		public static PixelFormat FindMatchingFormat(BitmapFormat format)
		{
			int index = System.Array.IndexOf(BITMAP_FORMATS, format);
			return index < 0 ? PixelFormat.Unknown : SURFACE_FORMATS[index];
		}

		/// <summary>
		/// The bitmap format whose pixels a surface format holds byte for byte, or Undefined.
		/// </summary>
		public static BitmapFormat FindMatchingFormat(PixelFormat format)
		{
			int index = System.Array.IndexOf(SURFACE_FORMATS, format);
			return index < 0 ? BitmapFormat.Undefined : BITMAP_FORMATS[index];
		}

		/// <summary>
		/// The texture format for a bitmap: with alpha when the bitmap has it, Unknown when the
		/// bitmap has no pixel format.
		/// </summary>
		public static PixelFormat FindMatchingTextureFormat(BitmapFormat format)
		{
			if (format == BitmapFormat.Undefined || format == BitmapFormat.DontCare) return PixelFormat.Unknown;
			return Image.IsAlphaPixelFormat(format) ? PixelFormat.A8R8G8B8 : PixelFormat.X8R8G8B8;
		}

		/// <summary>
		/// Bytes per pixel of a surface format.
		/// </summary>
		public static int GetPixelSize(PixelFormat format)
		{
			return Image.GetPixelFormatSize(FindMatchingFormat(format)) / 8;
		}
	}
}
