using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.Debugging;

namespace Vortex.Drawing
{
	/// <summary>
	/// Represents base implementation of render target texture.
	/// </summary>
	public abstract class BaseTargetTexture : BaseTexture, IDrawingTarget
	{
		/// <summary>
		/// Canvas for rendering.
		/// </summary>
		protected Canvas2D _canvas;
		/// <summary>
		/// Depth stencil buffer associated with the render target texture.
		/// </summary>
		protected Direct3DSurface9 _zBuffer;
		/// <summary>
		/// Main device depth stencil buffer.
		/// </summary>
		protected Direct3DSurface9 _sharedZBuffer;
		/// <summary>
		/// Determines if render target should be created with assosiated depth stencil buffer.
		/// </summary>
		protected bool _createZSurface;
		/// <summary>
		/// On create surface.
		/// </summary>
		public event DrawingTargetEventHandler OnCreateSurface;
		/// <summary>
		/// On destroy surface.
		/// </summary>
		public event DrawingTargetEventHandler OnDestroySurface;
		/// <summary>
		/// On surface resize.
		/// </summary>
		public event DrawingTargetEventHandler OnResizeSurface;

		protected BaseTargetTexture()
		{
			// Runs before the derived constructor creates the texture, so the canvas exists before
			// any surface does.
			_canvas = new Canvas2D(this, this.Device.Renderer);
		}

		/// <summary>
		/// Canvas for rendering.
		/// </summary>
		public Canvas2D Canvas
		{
			get { return _canvas; }
		}

		/// <summary>
		/// Determines if render target texture has assosiated depth stencil buffer.
		/// </summary>
		public bool HasZBuffer
		{
			// True when either a private depth buffer or the shared device buffer is attached.
			get { return !(null == _zBuffer && null == _sharedZBuffer); }
		}

		public TargetData TargetData
		{
			// A private depth buffer takes priority over the shared one. The depth buffer may be
			// null when neither exists.
			get { return new TargetData(_surface.ApiRef, null == _zBuffer ? _sharedZBuffer : _zBuffer); }
		}

		#region Resource Members

		protected override void BeforeDeviceReset()
		{
			// The texture lives in the default pool and cannot survive a device reset, so
			// everything is released here.
			this.FreeData();
		}

		protected override void AfterDeviceReset()
		{
			// FreeData leaves the size, format and depth flag untouched, so the target is rebuilt
			// to the same specification. This raises OnCreateSurface again.
			InitializeTargetTexture(this.Size.Width, this.Size.Height, this.Format, _createZSurface);
		}

		protected override void FreeData()
		{
			if (!(null == _zBuffer))
			{
				// Only the private depth buffer is disposed. The shared buffer is never released
				// here.
				_zBuffer.Dispose();
				_zBuffer = null;
			}

			base.FreeData();

			// Raised after the surfaces are gone, so handlers must not use them.
			if (!(null == OnDestroySurface))
			{
				OnDestroySurface(this);
			}
		}
		#endregion

		/// <summary>
		/// Initializes render target texture.
		/// </summary>
		/// <param name="width">Width of render target.</param>
		/// <param name="height">Height of render target.</param>
		/// <param name="format">Format of render target.</param>
		/// <param name="createZSurface">Determines if render target should be created with assosiated depth stencil buffer.</param>
		protected void InitializeTargetTexture(int width, int height, PixelFormat format, bool createZSurface)
		{
			ValidateSize(width, height);

			Direct3DTexture9 texture;
			// A single mip level with render-target usage in the default pool. The pool choice is
			// why the reset handling above is needed.
			HResult result = this.Device.ApiRef.CreateTexture((uint)width, (uint)height, 1, D3DUsage.RenderTarget, format, D3DPool.Default, out texture);
			Watcher.AssertCritical(result, "Can't create render target texture with parameters {0}x{1}:{2}", width, height, format);
			Initialize(texture);

			// Stored so that device resets and resizes recreate the same kind of target.
			_createZSurface = createZSurface;
			if (createZSurface)
			{
				// D24S8 depth at the same size as the texture, without multisampling. Its contents
				// are discardable.
				result = this.Device.ApiRef.CreateDepthStencilSurface((uint)width, (uint)height, D3DFormat.D24S8, D3DMultisampleType.None, 0, true, out _zBuffer);
				Watcher.AssertCritical(result, "Can't create depth stencil surface for render targetwith parameters {0}x{1}:{2}", width, height, format);
			}

			// Raised only after the texture and any depth buffer both exist.
			if (!(null == OnCreateSurface))
			{
				OnCreateSurface(this);
			}
		}

		/// <summary>
		/// Invokes resize event. 
		/// Most of time it's should be called from Size setter.
		/// </summary>
		protected void InvokeSurfaceResizeEvent()
		{
			if (!(null == OnResizeSurface))
			{
				OnResizeSurface(this);
			}
		}
	}
}
