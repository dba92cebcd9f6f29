/*
 * Draws into the application window through the device's implicit swap chain. The constructor only
 * records the window handle, mode flags and size. OnCreateDevice must then be called once the
 * device exists: Initialize fetches swap chain 0, its back buffer and the device depth stencil
 * surface, and only after that is the Canvas2D created. PreparePresentParameters turns the stored
 * flags and size into Direct3D present parameters. Changing Fullscreen, VerticalSync or calling
 * Reconfigure goes through Reset, which asks the device to reset.
 */
using System;
using System.Drawing;
using Vortex.Debugging;
using Vortex.Interop;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
    /// <summary>
    /// Main drawing rendering context that targets application primary window.
    /// </summary>
    public class PrimaryDrawingContext : DrawingContext
    {
        private bool _fullscreen;
        private bool _verticalSync;

        /// <summary>
        /// Creates new instance of <see cref="PrimaryDrawingContext"/> class.
        /// </summary>
        public PrimaryDrawingContext(IntPtr windowHandle, int width, int height, bool fullscreen, bool verticalSync)
        {
            WindowHandle = windowHandle;
            _fullscreen = fullscreen;
            _verticalSync = verticalSync;
            SetSize(width, height);
        }

        public void OnCreateDevice()
        {
            Initialize();
            Canvas = new Canvas2D(this, Device.Renderer);
        }

        protected override void Initialize()
        {
            // Swap chain 0 is the implicit swap chain that Direct3D 9 creates with the device for
            // its device window.
            HResult result = Device.ApiRef.GetSwapChain(0, out _swapChain);
            Watcher.AssertCritical(result, "Retrieve primary swap chain");

            Direct3DSurface9 backbuffer;
            result = _swapChain.GetBackBuffer(0, out backbuffer);
            Watcher.AssertCritical(result, "Retrieve primary backbuffer surface");
            // The raw back buffer is wrapped in a Surface bound to this context's device.
            _backbuffer = new Surface(Device, backbuffer);

            result = Device.ApiRef.GetDepthStencilSurface(out _depthStencil);
            Watcher.AssertCritical(result, "Retrieve primary depth stencil surface");

            RaiseCreateSurfaceEvent();
        }

        protected internal override void PreparePresentParameters(out PresentParameters presentParameters)
        {
            presentParameters = new PresentParameters();
            // A 16-bit depth stencil is created automatically with the back buffer, which is why
            // Initialize can fetch it from the device instead of creating one.
            presentParameters.EnableAutoDepthStencil = true;
            presentParameters.AutoDepthStencilFormat = D3DFormat.D16;
            presentParameters.Windowed = !_fullscreen;
            // Fullscreen uses flip presentation with an explicit 32-bit X8R8G8B8 back buffer.
            // Windowed mode copies, and D3DFormat.Unknown there tells Direct3D 9 to use the
            // current desktop format.
            presentParameters.SwapEffect = _fullscreen ? D3DSwapEffect.Flip : D3DSwapEffect.Copy;
            presentParameters.BackBufferFormat = _fullscreen ? D3DFormat.X8R8G8B8 : D3DFormat.Unknown;
            presentParameters.DeviceWindow = WindowHandle;
            // With vertical sync on, Present waits for one vertical retrace. Otherwise it presents
            // immediately.
            presentParameters.PresentationInterval = _verticalSync ? D3DPresentInterval.One : D3DPresentInterval.Immediate;
            presentParameters.BackBufferWidth = (uint)_size.Width;
            presentParameters.BackBufferHeight = (uint)_size.Height;
            presentParameters.Flags = 0;
        }

        protected override void Reset()
        {
            // A failed reset is fatal for the primary context and is routed to Watcher.Crush
            // rather than returned.
            if (!Device.TryReset())
            {
                Watcher.Crush("Can't reset primary context");
            }
        }

        public bool Fullscreen
        {
            get { return _fullscreen; }
            set
            {
                // Assigning the value already set does nothing, so no needless device reset
                // happens.
                if (_fullscreen != value)
                {
                    _fullscreen = value;
                    Reset();
                }
            }
        }

        public bool VerticalSync
        {
            get { return _verticalSync; }
            set
            {
                if (_verticalSync != value)
                {
                    _verticalSync = value;
                    Reset();
                }
            }
        }

        public void Reconfigure(int width, int height, bool fullscreen, bool verticalSync)
        {
            // The old size is taken before SetSize so the resize event fires only when the
            // dimensions really changed. A mode-only change resets the device without raising it.
            Size oldSize = _size;
            SetSize(width, height);
            _fullscreen = fullscreen;
            _verticalSync = verticalSync;
            // Reset runs after all four new values are stored, so a single device reset covers the
            // whole change.
            Reset();

            if (oldSize != _size)
            {
                InvokeSurfaceResizeEvent();
            }
        }
    }
}
