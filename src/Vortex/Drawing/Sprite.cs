using System;

namespace Vortex.Drawing
{
	/// <summary>
	/// Represents a rectangular set of pixels taken from a specific texture. Also maintains the "origin" 
	/// concept that is useful when animating and rotating the sprite: simply move the "origin" around (or use it
	/// to mirror the sprite) and the rest of sprite rendering code won't ever worry about such details.
	/// </summary>
	public class Sprite : ISpriteSource
	{
		#region Protected fields

		/// <summary>
		/// A texture served as a source of image data for this sprite.
		/// </summary>
		protected BaseTexture _texture;

		/// <summary>
		/// Transformed region (based on static texture parameters). This is what graphics device actually works with.
		/// </summary>
		protected Rect _transformedRegion;

		/// <summary>
		/// A sprite region in the original texture.
		/// </summary>
		protected Rect _region;

		/// <summary>
		/// A size of the sprite region (in pixels).
		/// </summary>
		protected Vector2 _size;

		/// <summary>
		/// A "the sprite origin", a concept that is often used for defining sprite center,
		/// for sprite rotation and so on. By default this is <see cref="Sprite.Size"/> divided by 2 (i.e. the
		/// center of the sprite). Replace this value via <see cref="MoveOriginTo(Vector2)"/> and specify an offset inside sprite to
		/// be used as a new origin.
		/// </summary>
		protected Vector2 _origin;

		#endregion

		/// <summary>
		/// Copy constructor, creates the new sprite as a copy of an existing one.
		/// </summary>
		/// <param name="sprite">Sprite to copy.</param>
		public Sprite(Sprite sprite)
		{
			// Copies every field, so flips, resizing and a moved origin carry over; a null
			// argument throws NullReferenceException here.
			_texture = sprite.Texture;
			_transformedRegion = sprite._transformedRegion;
			_region = sprite._region;
			_size = sprite._size;
			_origin = sprite._origin;
		}

		/// <summary>
		/// Creates a sprite using some texture. This sprite will cover the whole
		/// texture, with <see cref="Size"/> equal to texture size.
		/// </summary>
		public Sprite(BaseTexture texture)
		{
			if (null == texture)
				throw new ArgumentNullException("texture");
			_texture = texture;
			_size = texture.Size;
			_origin = _size.Half;
			// The whole texture maps to the unit square 0..1, so no texture transform is needed;
			// the pixel region spans 0..size.
			_transformedRegion.LeftTop = Vector2.Zero;
			_transformedRegion.RightBottom = Vector2.Unit;
			_region.LeftTop = Vector2.Zero;
			_region.RightBottom = _size;
		}

		/// <summary>
		/// Creates a sprite using some texture and an explicitly provided sprite region
		/// (in original pixel coordinates).
		/// </summary>
		public Sprite(BaseTexture texture, Rect region)
		{
			if (null == texture)
				throw new ArgumentNullException("texture");
			_texture = texture;
			// Size and origin come from the pixel region; only the device-facing region goes
			// through the texture's transform. region is stored before it is passed by ref.
			_size = region.Size;
			_origin = _size.Half;
			_region = region;
			texture.Transform(ref region, out _transformedRegion);
		}

		/// <summary>
		/// Creates a sprite using some texture and an explicitly provided sprite region
		/// (in original pixel coordinates).
		/// </summary>
		public Sprite(BaseTexture texture, float x, float y, float width, float height)
			: this(texture, new Rect(x, y, x + width, y + height))
		{
			
		}

		#region Properties

		/// <summary>
		/// The original pixel-based frame in source texture.
		/// </summary>
		public Rect Region
		{
			get
			{
				return _region;
			}
		}

		/// <summary>
		/// The final transformed frame, Direct3D-specific (is adjusted appropriately for
		/// current texture).
		/// </summary>
		public Rect TransformedRegion
		{
			get { return _transformedRegion; }
		}


		/// <summary>
		/// A texture this sprite takes the image data from.
		/// </summary>
		public BaseTexture Texture
		{
			get
			{
				return _texture;
			}
		}

		/// <summary>
		/// The sprite's origin (default is the <see cref="Sprite.Size"/> *
		/// 0.5).
		/// </summary>
		public Vector2 Origin
		{
			get
			{
				return _origin;
			}
		}

		/// <summary>
		/// Pixel size of the source region; Resize never changes it.
		/// </summary>
		public Vector2 OriginalSize
		{
			get
			{
				return _region.Size;
			}
		}

		/// <summary>
		/// Display size; equals OriginalSize until Resize gives a new value.
		/// </summary>
		public Vector2 Size
		{
			get
			{
				return _size;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// subRegion is relative to this sprite's region. For a region at (64,32), subRegion
		/// (0,0)-(16,16) gives (64,32)-(80,48). The result has its own default size and centred
		/// origin, and no flip.
		/// </summary>
		public Sprite Cut(Rect subRegion)
		{
			return new Sprite(this.Texture, subRegion + _region.LeftTop);
		}

		/// <summary>
		/// Offsets are measured from this region's top-left; width and height are in pixels.
		/// Resize, flips and a moved origin are not carried over.
		/// </summary>
		public Sprite Cut(int offsetX, int offsetY, int width, int height)
		{
			return new Sprite(this.Texture, Rect.FromBox(_region.Left + offsetX, _region.Top + offsetY, width, height));
		}


		public Sprite CutFrame(float frameWidth, float frameHeight)
		{
			// Like Cut, the new sprite drops resize, flips and origin changes.
			return new Sprite(this.Texture, Region.Deflate(frameWidth, frameHeight));
		}

	    /// <summary>
	    /// Changes only the display size; regions and texture coordinates stay. The origin scales
	    /// per axis: origin (8,8) on 16x16 resized to 32x64 becomes (16,32).
	    /// </summary>
	    public Sprite Resize(Vector2 newSize)
	    {
	        if (newSize.IsEmpty)
	            throw new ArgumentException("Sprite size can't be empty", "newSize");
			Sprite result = new Sprite(this);
			result._origin *= newSize/result._size;
			result._size = newSize;
	        return result;
	    }

	    public Sprite Resize(float width, float height)
	    {
	        return Resize(new Vector2(width, height));
	    }

		/// <summary>
		/// The offset is in Size units, after any Resize, not in source pixels.
		/// </summary>
		public Sprite MoveOriginTo(Vector2 topLeftOffset)
		{
			return new Sprite(this) { _origin = topLeftOffset };
		}

		public Sprite MoveOriginTo(float offsetLeft, float offsetTop)
		{
			return MoveOriginTo(new Vector2(offsetLeft, offsetTop));
		}

		public Sprite MoveOriginToCenter()
		{
			// Uses the current Size, so it follows an earlier Resize.
			return MoveOriginTo(_size.Half);
		}

	    public Sprite ToSprite()
	    {
	        // Returns this instance, not a copy.
	        return this;
	    }

	    /// <summary>
		/// Splits this sprite into a grid of gridWidth x gridHeight frames.
		/// </summary>
		public SpriteGrid Split(int gridWidth, int gridHeight)
		{
			return new SpriteGrid(this, gridWidth, gridHeight);
		}

		/// <summary>
		/// Shortcut for <see cref="Sprite.Split"/> with gridWidth = 1.
		/// </summary>
		public SpriteGrid SplitVertical(int gridHeight)
		{
			return Split(1, gridHeight);
		}

		/// <summary>
		/// Shortcut for <see cref="Sprite.Split"/> with gridHeight = 1.
		/// </summary>
		public SpriteGrid SplitHorizontal(int gridWidth)
		{
			return Split(gridWidth, 1);
		}

        /// <summary>
        /// Creates a new sprite with its image flipped vertically.
        /// </summary>
	    public Sprite FlipVertical()
	    {
	        // Only the transformed region is flipped; Region, Size and Origin stay, so the origin
	        // is not mirrored.
	        var result = new Sprite(this);
            result._transformedRegion = result._transformedRegion.FlipVertical();
	        return result;
	    }

        /// <summary>
        /// Creates a new sprite with its image flipped horizontally.
        /// </summary>
        public Sprite FlipHorizontal()
	    {
	        var result = new Sprite(this);
	        result._transformedRegion = result._transformedRegion.FlipHorizontal();
	        return result;
	    }

        #endregion
	}
}
