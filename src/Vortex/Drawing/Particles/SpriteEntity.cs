namespace Vortex.Drawing.Particles
{
	/// <summary>
	/// A sprite drawn at a place, with a size, an angle and a colour of its own.
	/// </summary>
	public class SpriteEntity : ISpriteEntity
	{
		private readonly ISpriteSource _spriteSource;

		/// <summary>Location of the sprite's origin.</summary>
		public Vector2 XY;

		/// <summary>Size the sprite is drawn at; zero draws it at its own size.</summary>
		public Vector2 Size;

		/// <summary>Rotation about the origin, in radians.</summary>
		public float Angle;

		/// <summary>Colour tint.</summary>
		public ColorU Color = ColorU.Blank;

		public SpriteEntity(ISpriteSource spriteSource)
		{
			if (null == spriteSource) throw new System.ArgumentNullException("spriteSource");
			_spriteSource = spriteSource;
		}

		public void QueryParameters(out Vector2 origin, out Vector2 size, out float angle, out ColorU color, out Sprite sprite)
		{
			sprite = _spriteSource.ToSprite();
			origin = XY;
			size = Size.IsEmpty ? sprite.Size : Size;
			angle = Angle;
			color = Color;
		}
	}
}
