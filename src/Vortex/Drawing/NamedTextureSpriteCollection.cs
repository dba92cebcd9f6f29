using System.Collections.Generic;

namespace Vortex.Drawing
{
	/// <summary>
	/// Named sprites cut from one texture, such as the images a <see cref="Utils.BitmapAtlas"/>
	/// packed into it.
	/// </summary>
	public class NamedTextureSpriteCollection
	{
		private readonly BaseTexture _texture;
		private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

		public NamedTextureSpriteCollection(BaseTexture texture)
		{
			_texture = texture;
		}

		/// <summary>
		/// Gets the sprite of a name.
		/// </summary>
		/// <exception cref="KeyNotFoundException">No sprite has that name.</exception>
		public Sprite this[string name]
		{
			get { return _sprites[name]; }
		}

		/// <summary>
		/// Cuts a named sprite from a region of the texture.
		/// </summary>
		public Sprite Add(string name, Rect region)
		{
			Sprite sprite = _texture.ToSprite(region);
			_sprites.Add(name, sprite);
			return sprite;
		}
	}
}
