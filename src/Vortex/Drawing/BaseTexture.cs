using System;
using System.Drawing;
using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.Debugging;

namespace Vortex.Drawing
{
	/// <summary>
	/// Abstract base implementaion of texture.
	/// Also provide basic functionality for sprite creation.
	/// </summary>
	public abstract class BaseTexture : Resource, ISpriteSource
	{
		/// <summary>
		/// Native Direct3D texture representation.
		/// </summary>
		protected Direct3DTexture9 _texture;
		/// <summary>
		/// Main texture surface.
		/// </summary>
		protected Surface _surface;
		private TextureOptions _options;
		private NamedTextureSpriteCollection _collection;
		/// <summary>
		/// Texture size.
		/// </summary>
		protected Size _size;
		/// <summary>
		/// Texture pixel format.
		/// </summary>
		protected PixelFormat _format;
		private Vector2 _invSize;
		private Rect _region;

		internal Direct3DTexture9 ApiRef
		{
			get { return _texture; }
		}

		/// <summary>
		/// Texture pixel format.
		/// </summary>
		public PixelFormat Format
		{
			get { return _format; }
		}

		/// <summary>
		/// Texture size.
		/// </summary>
		public Size Size
		{
			get { return _size; }
		}

		/// <summary>
		/// Texture region in pixel coordinates.
		/// </summary>
		public Rect Region
		{
			get { return _region; }
		}

		/// <summary>
		/// Texture inverted size. Used for texture rectangle normalizing.
		/// </summary>
		public Vector2 InvSize
		{
			get { return _invSize; }
		}

		/// <summary>
		/// Sprites collection.
		/// </summary>
		public NamedTextureSpriteCollection Sprites
		{
			get { return _collection; }
		}

		/// <summary>
		/// Texture options.
		/// </summary>
		public TextureOptions Options
		{
			get { return _options; }
		}

		/// <summary>
		/// Initilizes new texture.
		/// </summary>
		protected BaseTexture()
		{
			_options = new TextureOptions(this);
			_collection = new NamedTextureSpriteCollection(this);
		}

		/// <summary>
		/// Validates proposed texture size.
		/// </summary>
		protected void ValidateSize(int width, int height)
		{
			if (width < 1) throw new ArgumentException("Texture width should be greater or equal 1", "width");
			if (height < 1) throw new ArgumentException("Texture height should be greater or equal 1", "height");
		}

		/// <summary>
		/// Initializes texture with Direct3DTexture9 object.
		/// </summary>
		/// <param name="texture">Raw Direct3D texture object.</param>
		protected void Initialize(Direct3DTexture9 texture)
		{
			_texture = texture;
			Direct3DSurface9 surfaceData;
			// Only mip level 0 is wrapped. Size, format and region all come from that level, not
			// from the requested creation size.
			HResult result = _texture.GetSurfaceLevel(0, out surfaceData);
			Watcher.AssertCritical(result, "Get texture surface 0 level");
			_surface = new Surface(this.Device, surfaceData);
			_size = _surface.Size;
			_format = _surface.Format;
			// Reciprocal of the size, used to turn pixels into 0..1 texture coordinates. A 256x128
			// texture gives (1/256, 1/128).
			_invSize = Vector2.Unit / new Vector2(_surface.Size);
			_region = new Rect(Point.Empty, _surface.Size);
		}

		#region Resource Members
		protected override void BeforeDeviceReset()
		{
			// Only the surface wrapper is released. The texture object is kept so AfterDeviceReset
			// can wrap it again.
			_surface.Free();
		}

		protected override void AfterDeviceReset()
		{
			// Rebuilds the surface wrapper, size, format and region from the kept texture.
			Initialize(_texture);
		}

		protected override void FreeData()
		{
			// The surface is taken from the texture, so it is released first. Both are nulled so a
			// repeated call does nothing.
			if (!(null == _surface))
			{
				_surface.Free();
				_surface = null;
			}

			if (!(null == _texture))
			{
				_texture.Dispose();
				_texture = null;
			}
		}
		#endregion

		/// <summary>
		/// Transforms rectangle from pixel coordinates 
		/// into normalized texture rectangle.
		/// </summary>
		/// <param name="rect">Rectangle to be transformed.</param>
		/// <param name="result">Normalized texture rectangle.</param>
		public void Transform(ref Rect rect, out Rect result)
		{
			// On a 256x128 texture, the pixel rectangle (64, 32, 128, 64) becomes (0.25, 0.25,
			// 0.5, 0.5).
			result.Left = rect.Left * _invSize.X;
			result.Top = rect.Top * _invSize.Y;
			result.Right = rect.Right * _invSize.X;
			result.Bottom = rect.Bottom * _invSize.Y;
		}

		/// <summary>
		/// Transforms vector from pixel coordinates
		/// into normalized texture vector.
		/// </summary>
		/// <param name="vector">Vector to be transformed.</param>
		/// <param name="result">Normalized texture vector.</param>
		public void Transform(ref Vector2 vector, out Vector2 result)
		{
			result.X = vector.X * _invSize.X;
			result.Y = vector.Y * _invSize.Y;
		}


		/// <summary>
		/// Creates sprite from whole texture.
		/// </summary>
		public Sprite ToSprite()
		{
			return new Sprite(this);
		}

		/// <summary>
		/// Creates sprite from texture region.
		/// </summary>
		/// <param name="region">Texture region.</param>
		public Sprite ToSprite(Rect region)
		{
			return new Sprite(this, region);
		}

		/// <summary>
		/// Creates sprite from texture region.
		/// </summary>
		/// <param name="x">Left Top X coordinate in texture pixels.</param>
		/// <param name="y">Left Top Y coordinate in texture pixels.</param>
		/// <param name="width">Width of region in pixels.</param>
		/// <param name="height">Height of region in pixels.</param>
		public Sprite ToSprite(float x, float y, float width, float height)
		{
			return new Sprite(this, x, y, width, height);
		}

		/// <summary>
		/// Splits sprite of whole texture into grid.
		/// </summary>
		/// <returns>ToSprite().Split(gridWidth, gridHeight)</returns>
		public SpriteGrid ToGrid(int gridWidth, int gridHeight)
		{
			return ToSprite().Split(gridWidth, gridHeight);
		}

		/// <summary>
		/// texture * n pairs this texture with an index through TextureIndex.
		/// </summary>
		public static TextureIndex operator *(BaseTexture texture, int index)
		{
			return new TextureIndex(index, texture);
		}
	}
}
