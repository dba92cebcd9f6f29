/*
 * Clipping holds a single rectangle, built directly or from x, y, width and height through
 * Rect.FromBox, and exposes it read-only.
 */
namespace Vortex.Drawing
{
	public class Clipping
	{
		/// <summary>
		/// None is a null reference, so comparing against it is the same as a null check.
		/// </summary>
		public static readonly Clipping None = null;

		// Properties

		public Clipping(Rect clippingRect)
		{
			_clippingRect = clippingRect;
		}

		public Clipping(float x, float y, float width, float height)
		{
			_clippingRect = Rect.FromBox(x, y, width, height);
		}

		public Rect ClippingRect { get { return _clippingRect; } }

		// MemberData

		private Rect _clippingRect;
	}
}
