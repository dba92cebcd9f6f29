using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.Debugging;
using System.Drawing;

namespace Vortex.Drawing
{
    /// <summary>
    /// Represents implementation of regular render target texture.
    /// </summary>
    public class TargetTexture : BaseTargetTexture
    {
		/// <summary>
		/// Initializes new render target texture.
		/// </summary>
		/// <param name="width">Width of render target.</param>
		/// <param name="height">Height of render target.</param>
		public TargetTexture(int width, int height)
			: this(width, height, PixelFormat.Default)
		{ }

		/// <summary>
		/// Initializes new render target texture.
		/// </summary>
		/// <param name="width">Width of render target.</param>
		/// <param name="height">Height of render target.</param>
		/// <param name="format">Pixel format of render target.</param>
		public TargetTexture(int width, int height, PixelFormat format)
			: this(width, height, format, false)
		{ }

		/// <summary>
		/// Initializes new render target texture.
		/// </summary>
		/// <param name="width">Width of render target.</param>
		/// <param name="height">Height of render target.</param>
		/// <param name="format">Pixel format of render target.</param>
		/// <param name="createZSurface">Determines if render target should be created with assosiated depth stencil buffer.</param>
		public TargetTexture(int width, int height, PixelFormat format, bool createZSurface)
		{
			InitializeTargetTexture(width, height, format, createZSurface);
		}

		/// <summary>
		/// Size of render target texture.
		/// </summary>
		public new Size Size
		{
			get { return base.Size; }
			set
			{
				Size current = base.Size;
				// Nothing happens when the size is unchanged. Otherwise the target is recreated
				// and its previous contents are lost.
				if (value.Width != current.Width || value.Height != current.Height)
				{
					// Handlers see OnDestroySurface, then OnCreateSurface, and only then
					// OnResizeSurface.
					this.FreeData();
					// Keeps the current format and depth buffer option. Only the dimensions
					// change.
					InitializeTargetTexture(value.Width, value.Height, this.Format, _createZSurface);
					this.InvokeSurfaceResizeEvent();
				}
			}
		}
    }
}
