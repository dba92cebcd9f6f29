/*
 * Holds the shaders, blending, alpha test, depth and clipping settings, plus a fixed array of
 * texture slots, for canvas rendering.
 */
namespace Vortex.Drawing
{
	/// <summary>
	/// Represents a set of parameters specifying the canvas rendering environment.
	/// </summary>
	public class CanvasStates
	{
		public const int MAX_TEXTURE_COUNT = 8;

		public const int PRIMARY_TEXTURE_INDEX = 0;

		public const int BRUSH_TEXTURE_INDEX = 1;

		public const int OTHER_TEXTURES_BASE_INDEX = 2;

		/// <summary>
		/// Has eight slots; PrimaryTexture and BrushTexture read and write slots 0 and 1 of this
		/// same array.
		/// </summary>
		private BaseTexture[] _textures = new BaseTexture[MAX_TEXTURE_COUNT];

		public VertexShader VertexShader;

		public PixelShader PixelShader;

		public Blending Blending;

		public AlphaTest AlphaTest;

		public ZEffect ZEffect;

		public Clipping Clipping;

		public BaseTexture PrimaryTexture
		{
			get
			{
				return _textures[PRIMARY_TEXTURE_INDEX];
			}
			set
			{
				_textures[PRIMARY_TEXTURE_INDEX] = value;
			}
		}

		public BaseTexture BrushTexture
		{
			get
			{
				return _textures[BRUSH_TEXTURE_INDEX];
			}
			set
			{
				_textures[BRUSH_TEXTURE_INDEX] = value;
			}
		}

		/// <summary>
		/// Returns the live array rather than a copy, so writing an element changes these states.
		/// </summary>
		public BaseTexture[] Textures
		{
			get
			{
				return _textures;
			}
		}
	}
}
