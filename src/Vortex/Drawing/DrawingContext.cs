/*
 * DrawingContext draws into a window through an additional Direct3D 9 swap chain, with an optional
 * 16-bit depth-stencil surface. The constructor fixes the window and size first, then Initialize
 * builds the swap chain, backbuffer and depth buffer and raises OnCreateSurface. FreeData releases
 * them and raises OnDestroySurface. Resizing and device resets pair FreeData with Initialize, so
 * every size change rebuilds all surfaces. Present copies the backbuffer to this window or to
 * another one.
 */
using System;
using System.Drawing;
using System.Security.Permissions;

using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.Interop.Platform;
using Vortex.Debugging;

namespace Vortex.Drawing
{
	public class DrawingContext : Resource, IDrawingTarget
	{
		protected Direct3DSwapChain9 _swapChain;
		protected Surface _backbuffer;
		protected Direct3DSurface9 _depthStencil;
		protected Size _size;

		protected DrawingContext()
		{
			// configure in derived class
		}

		/// <summary>
		/// WindowHandle must be set before SetSize, which may read its client area, and size must
		/// be set before Initialize, which sizes the buffers from it; Canvas is created last, once
		/// a backbuffer exists.
		/// </summary>
		protected internal DrawingContext(IntPtr windowHandle, Size size, bool hasDepthBuffer)
		{
			this.WindowHandle = windowHandle;
			this.HasDepthBuffer = hasDepthBuffer;

			this.SetSize(size);
			this.Initialize();

			this.Canvas = new Canvas2D(this, this.Device.Renderer);
		}

		protected void SetSize(int width, int height)
		{
			this.SetSize(new Size(width, height));
		}

		/// <summary>
		/// Size.IsEmpty is true only when both sides are 0, so a requested 0x300 skips the window
		/// query and is clamped to 1x300.
		/// </summary>
		protected void SetSize(Size size)
		{
			if (size.IsEmpty)
			{	// # size of the associated window's client area
				size = WinApi.GetWindowClientRect(this.WindowHandle).Size;
			}

			// # ensure that width and height are not zero (negative values are already handled)
			size.Width = Math.Max(1, size.Width);
			size.Height = Math.Max(1, size.Height);

			_size = size;
		}

		/// <summary>
		/// OnCreateSurface is raised only after the backbuffer and optional depth buffer exist, so
		/// handlers can use TargetData at once.
		/// </summary>
		protected virtual void Initialize()
		{
			this.CreateSwapChain();
			if (this.HasDepthBuffer)
				this.CreateDepthBuffer();

			this.RaiseCreateSurfaceEvent();
		}

		private void CreateSwapChain()
		{
			PresentParameters presentParameters;
			this.PreparePresentParameters(out presentParameters);
			// AssertCritical checks each HResult before the next step uses the swap chain.
			HResult hResult = this.Device.ApiRef.CreateAdditionalSwapChain(ref presentParameters, ref _swapChain);
			Watcher.AssertCritical(hResult, "Create additional swap chain for {0}", this);

			Direct3DSurface9 apiBackbuffer;
			// Index 0 is the only backbuffer this code requests; it is wrapped in a Surface so it
			// can be freed with Free in FreeData.
			hResult = _swapChain.GetBackBuffer(0, out apiBackbuffer);
			Watcher.AssertCritical(hResult, "Retrieve backbuffer in {0}", this);

			_backbuffer = new Surface(this.Device, apiBackbuffer);
		}

		protected void CreateDepthBuffer()
		{
			// The depth surface uses the same Size as the backbuffer, because depth testing needs
			// matching dimensions; it has 16-bit depth and no multisampling.
			HResult hResult = base.Device.ApiRef.CreateDepthStencilSurface((uint)this.Size.Width, (uint)this.Size.Height, D3DFormat.D16, D3DMultisampleType.None, 0, true, out _depthStencil);
			Watcher.AssertCritical(hResult, "Create depth stencil surface for {0}", this);
		}

		/// <summary>
		/// Reset fully rebuilds the surfaces; Resize calls it after SetSize, so handlers see
		/// OnDestroySurface, then OnCreateSurface, then OnResizeSurface.
		/// </summary>
		protected virtual void Reset()
		{
			this.FreeData();
			this.Initialize();
		}

		protected void RaiseCreateSurfaceEvent()
		{
			if (this.OnCreateSurface != null)
				this.OnCreateSurface(this);
		}

		protected void RaiseDestroySurfaceEvent()
		{
			if (this.OnDestroySurface != null)
				this.OnDestroySurface(this);
		}

		protected internal virtual void PreparePresentParameters(out PresentParameters presentParameters)
		{
			presentParameters = new PresentParameters();
			// No automatic depth stencil is requested because CreateDepthBuffer creates one
			// separately when HasDepthBuffer is set.
			presentParameters.EnableAutoDepthStencil = false;
			presentParameters.AutoDepthStencilFormat = D3DFormat.Unknown;
			presentParameters.Windowed = true;
			presentParameters.SwapEffect = D3DSwapEffect.Copy;
			// Unknown format in windowed mode lets Direct3D use the current display format for the
			// backbuffer.
			presentParameters.BackBufferFormat = D3DFormat.Unknown;
			presentParameters.DeviceWindow = this.WindowHandle;
			presentParameters.PresentationInterval = D3DPresentInterval.Immediate;
			presentParameters.BackBufferWidth = (uint)_size.Width;
			presentParameters.BackBufferHeight = (uint)_size.Height;
			presentParameters.Flags = 0;

			// NOTE
			// D3DPRESENT_INTERVAL_DEFAULT may slow down performance.
			// http://msdn.microsoft.com/en-us/library/bb172558.aspx
		}

		public Surface Backbuffer
		{
			get { return _backbuffer; }
		}

		/// <summary>
		/// Depth stencil is null-checked because it is optional; backbuffer and swap chain are
		/// expected to exist, so this must follow an Initialize.
		/// </summary>
		protected override void FreeData()
		{
			if (_depthStencil != null)
			{
				_depthStencil.Dispose();
				_depthStencil = null;
			}

			_backbuffer.Free();
			_backbuffer = null;

			_swapChain.Dispose();
			_swapChain = null;

			this.RaiseDestroySurfaceEvent();
		}

		/// <summary>
		/// Direct3D 9 needs these surfaces released before the device resets, and AfterDeviceReset
		/// recreates them with the same size and settings.
		/// </summary>
		protected override void BeforeDeviceReset()
		{
			this.FreeData();
		}

		protected override void AfterDeviceReset()
		{
			this.Initialize();
		}

		public IntPtr WindowHandle { get; protected set; }

		public Canvas2D Canvas { get; protected set; }

		public bool HasDepthBuffer { get; protected set; }

		public PixelFormat Format
		{
			get { return _backbuffer.Format; }
		}

		public int Width
		{
			get { return _size.Width; }
			// Each setter calls Resize, so setting Width and then Height rebuilds the surfaces
			// twice; use Resize(w, h) or Size to do it once.
			set { this.Resize(value, this.Height); }
		}

		public int Height
		{
			get { return _size.Height; }
			set { this.Resize(this.Width, value); }
		}

		public Size Size
		{
			get { return _size; }
			set { this.Resize(value); }
		}

		/// <summary>Resize behind window borders to match its own size</summary>
		public void Resize()
		{
			this.Resize(Size.Empty);
		}

		public void Resize(int newWidth, int newHeight)
		{
			this.Resize(new Size(newWidth, newHeight));
		}

		public void Resize(Size newSize)
		{
			this.SetSize(newSize);
			this.Reset();
			this.InvokeSurfaceResizeEvent();
		}

		protected void InvokeSurfaceResizeEvent()
		{
			if (this.OnResizeSurface != null)
				this.OnResizeSurface(this);
		}

		public void Present()
		{
			this.Present(this.WindowHandle);
		}

		public void Present(Rectangle targetRegion)
		{
			this.Present(this.WindowHandle, targetRegion);
		}

		public void Present(Rectangle targetRegion, Rectangle sourceRegion)
		{
			this.Present(this.WindowHandle, targetRegion, sourceRegion);
		}

		public void Present(IntPtr targetWindowHandle)
		{
			// The swap chain takes the source region before the target region, the reverse of the
			// parameter order in these overloads.
			_swapChain.Present(null, null, targetWindowHandle);
		}

		public void Present(IntPtr targetWindowHandle, Rectangle targetRegion)
		{
			_swapChain.Present(null, targetRegion, targetWindowHandle);
		}

		public void Present(IntPtr targetWindowHandle, Rectangle targetRegion, Rectangle sourceRegion)
		{
			_swapChain.Present(sourceRegion, targetRegion, targetWindowHandle);
		}

		public override string ToString()
		{
			return String.Format("{{DrawingContext: size={0}, hasDepth={1}}}", _size, this.HasDepthBuffer);
		}

		/// <summary>
		/// HasZBuffer reports whether a depth surface exists right now, so it is false between
		/// FreeData and Initialize; HasDepthBuffer is the requested setting.
		/// </summary>
		public bool HasZBuffer
		{
			get { return _depthStencil != null; }
		}

		public TargetData TargetData
		{
			// A new TargetData is built on each read, and a null backbuffer gives a null target
			// instead of throwing.
			get { return new TargetData(_backbuffer != null ? _backbuffer.ApiRef : null, _depthStencil); }
		}

		/// <summary>Raised just after surface is (re)created (after any resize event).</summary>
		public event DrawingTargetEventHandler OnCreateSurface;

		/// <summary>Raised just before surface is (re)created or released (before any resize event).</summary>
		public event DrawingTargetEventHandler OnDestroySurface;

		/// <summary>Raised when underlying presentation surface is resized.</summary>
		public event DrawingTargetEventHandler OnResizeSurface;
	}
}
