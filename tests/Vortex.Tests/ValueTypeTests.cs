/*
 * Checks the 2D value types with hand-worked numbers: transforms about an origin and matrix
 * products, Rect edges and inflation, ColorU ARGB packing, and StringValueConverter parsing,
 * including the inputs it rejects.
 */
using System;
using Vortex.Drawing;
using Xunit;

namespace Vortex.Tests
{
	public class ValueTypeTests
	{
		private static Vector2 Apply(Transform2D t, Vector2 point)
		{
			// x' = M11·x + M12·y + TX and y' = M21·x + M22·y + TY, the affine mapping these tests
			// rely on.
			return new Vector2(t.M11 * point.X + t.M12 * point.Y + t.TX, t.M21 * point.X + t.M22 * point.Y + t.TY);
		}

		private static Vector2 Apply(ITransform transform, Vector2 point)
		{
			Transform2D t;
			// Gets the matrix from the ITransform, then applies it like a plain Transform2D.
			transform.GetTransform(out t);
			return Apply(t, point);
		}

		private static void Near(Vector2 expected, Vector2 actual)
		{
			// Compares to 3 decimal places so that float error from π/2 rotations does not fail
			// the test.
			Assert.Equal(expected.X, actual.X, 3);
			Assert.Equal(expected.Y, actual.Y, 3);
		}

		[Fact]
		public void TransformsMovePointsAboutTheirOrigins()
		{
			// (20,10) lies at offset (10,0) from the origin (10,10). A π/2 turn gives (0,10), and
			// adding the origin back gives (10,20).
			Near(new Vector2(10, 20), Apply(new Rotation((float)Math.PI / 2, 10, 10), new Vector2(20, 10)));
			// (5,10) lies at offset (-5,0) from (10,10). Scaling by 2 gives (-10,0), which lands
			// at (0,10).
			Near(new Vector2(0, 10), Apply(new Scaling(2, 10, 10), new Vector2(5, 10)));

			// A product applies its left side first: scale by 2, then move by (1, 1).
			Transform2D scale, move;
			Vector2 factor = new Vector2(2), offset = new Vector2(1);
			Transform2D.CreateScaling(ref factor, out scale);
			Transform2D.CreateTranslation(ref offset, out move);
			Transform2D both = scale * move;
			// (3,4) scaled by 2 is (6,8), and moving it by (1,1) gives (7,9).
			Assert.Equal(new Vector2(7, 9), Apply(both, new Vector2(3, 4)));
			// ReverseMultiply maps (7,9) back to (3,4).
			Near(new Vector2(3, 4), both.ReverseMultiply(new Vector2(7, 9)));
			Assert.True(Transform2D.Identity.IsEmpty);
			Assert.False(both.IsEmpty);
		}

		[Fact]
		public void RectEdgesAndInflation()
		{
			// FromBox takes x, y, width and height, so the right bottom is 10+30 = 40 and 20+40 =
			// 60, and the center is (25,40).
			Rect rect = Rect.FromBox(10, 20, 30, 40);
			Assert.Equal(new Vector2(40, 60), rect.RightBottom);
			Assert.Equal(new Vector2(25, 40), rect.Center);
			// The inflating Rect gives margins for left, top, right and bottom: 10−1 = 9, 20−2 =
			// 18, 40+3 = 43 and 60+4 = 64.
			Rect inflated = rect.Inflate(new Rect(1, 2, 3, 4));
			Assert.Equal(new Vector2(9, 18), inflated.LeftTop);
			Assert.Equal(new Vector2(43, 64), inflated.RightBottom);
			Assert.Equal(rect.Size, inflated.Deflate(new Rect(1, 2, 3, 4)).Size);
			// FromPoint centers a 10×10 rect on the point, so its left top is (-5,-5).
			Assert.Equal(new Vector2(-5, -5), Rect.FromPoint(Vector2.Zero, new Vector2(10)).LeftTop);
			// Flipping horizontally swaps the left and right edges, so the left top becomes
			// (40,20).
			Assert.Equal(new Vector2(40, 20), rect.FlipHorizontal().LeftTop);
		}

		[Fact]
		public void ColorsPackAsArgb()
		{
			// The constructor takes red, green, blue and alpha, and the packed value has alpha in
			// the top byte, followed by R, G and B.
			Assert.Equal(0x80102030u, (uint)new ColorU(0x10, 0x20, 0x30, 0x80));
			// 255 × 0.25 = 63.75 becomes 0x3F, so the fraction is dropped, and the RGB channels
			// stay 0xFF.
			Assert.Equal(0x3FFFFFFFu, (uint)ColorU.White.MultiplyAlpha(0.25f));
			Assert.Equal(0xFF00FF00u, (uint)(ColorU)System.Drawing.Color.Lime);
		}

		[Fact]
		public void StringValueConverterParsesValues()
		{
			Assert.Equal(new Vector2(1.5f, -2), StringValueConverter.GetVector2("1.5, -2"));
			// "x, y: w, h" gives left top and size: 10+30 = 40 and 20+40 = 60.
			Rect box = StringValueConverter.GetRect("10, 20: 30, 40");
			Assert.Equal(new Vector2(40, 60), box.RightBottom);
			// Four comma-separated values are read as left, top, right and bottom, so the right
			// bottom is (3,4).
			Assert.Equal(new Vector2(3, 4), StringValueConverter.GetRect("1, 2, 3, 4").RightBottom);
			// "#F00" doubles each digit to FF, 00, 00, and alpha defaults to FF.
			Assert.Equal(0xFFFF0000u, (uint)StringValueConverter.GetColorU("#F00"));
			Assert.Equal(0x80112233u, (uint)StringValueConverter.GetColorU("#80112233"));
			// The decimal channels 10, 20 and 30 are 0x0A, 0x14 and 0x1E, with alpha set to FF.
			Assert.Equal(0xFF0A141Eu, (uint)StringValueConverter.GetColorU("10, 20, 30"));
			Assert.Equal(0xFF0000FFu, (uint)StringValueConverter.GetColorU("Blue"));
			// A five-digit hex code and a single-number vector are both refused with
			// StringConverterException.
			Assert.Throws<StringConverterException>(() => StringValueConverter.GetColorU("#12345"));
			Assert.Throws<StringConverterException>(() => StringValueConverter.GetVector2("1"));
		}
	}
}
