namespace Vortex.Drawing
{
	/// <summary>
	/// Holds information about the single sprite font character.
	/// </summary>
	public class SpriteCharInfo
	{
		/// <summary>
		/// The size holds the horizontal advance and the line height, not the glyph's own pixel
		/// bounds.
		/// </summary>
		public SpriteCharInfo(char code, Sprite glyph, Vector2 size)
		{
			_code = code;
			_glyph = glyph;
			_size = size;
		}

		#region Public members

		/// <summary>
		/// Gets the UTF-16 code of the character.
		/// </summary>
		public char Code
		{
			get { return _code; }
		}

		/// <summary>
		/// Gets the sprite that is used to draw the glyph.
		/// </summary>
		public Sprite Glyph
		{
			get { return _glyph; }
		}

		/// <summary>
		/// Size of the character (channel info is not relevant).
		/// </summary>
		public Vector2 Size
		{
			get { return _size; }
		}

		#endregion

		private char _code;
		private Sprite _glyph;
		private Vector2 _size;
	}
}
