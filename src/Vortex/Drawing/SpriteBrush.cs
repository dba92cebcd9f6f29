/*
 * Builds a brush from a sprite's texture, pixel region and transformed region; a null sprite
 * throws ArgumentNullException.
 */
using System;

namespace Vortex.Drawing
{
	/// <summary>
	/// Describes textured drawing.
	/// </summary>
	public class SpriteBrush : CanvasBrush
	{
		public SpriteBrush(Sprite sprite)
		{
			if (null == sprite)
				throw new ArgumentNullException("sprite");
			_patternTexture = sprite.Texture;
			_region = sprite.Region;
			_transformedRegion = sprite.TransformedRegion;
		}
	}
}
