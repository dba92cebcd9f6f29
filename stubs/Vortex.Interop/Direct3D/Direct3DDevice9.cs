// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).

using System;
using System.Drawing;
using Vortex.Drawing;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// Direct3D 9 itself: creates the device and answers as one fixed, plain adapter.
    /// </summary>
    public sealed class Direct3DLibrary9
    {
        public HResult CreateDevice(uint adapter, D3DDeviceType deviceType, IntPtr focusWindow, D3DDeviceCreateFlags flags,
            ref PresentParameters parameters, ref Direct3DDevice9 device)
        {
            // Only adapter 0 exists here, and the device type and creation flags are ignored.
            if (adapter != 0) return HResult.InvalidCall;
            device = new Direct3DDevice9(focusWindow, ref parameters);
            return HResult.Ok;
        }

        public HResult GetDeviceCaps(uint adapter, ref D3DCaps caps)
        {
            if (adapter != 0) return HResult.InvalidCall;
            caps.DevCaps = DeviceCapabilities.PureDeviceSupport;
            caps.TextureCaps = 0;
            caps.MaxTextureWidth = 4096;
            caps.MaxTextureHeight = 4096;
            caps.MaxTextureRepeat = 8192;
            caps.MaxTextureAspectRatio = 4096;
            caps.MaxDrawPrimitive = 1048575;
            return HResult.Ok;
        }

        public HResult GetAdapterIdentifier(uint adapter, ref D3DAdapterIdentifier identifier)
        {
            if (adapter != 0) return HResult.InvalidCall;
            identifier.AdapterName = "Vortex stand-in adapter (no rasteriser)";
            identifier.DriverName = "vortex-standin";
            return HResult.Ok;
        }
    }

    /// <summary>
    /// The device: creates surfaces, textures and buffers as memory, clears its render target and
    /// answers states and draw calls with success.
    /// </summary>
    public sealed class Direct3DDevice9
    {
        private const uint TEXTURE_MEMORY = 256u * 1024 * 1024;

        private readonly IntPtr _window;
        private Direct3DSwapChain9 _swapChain;
        private Direct3DSurface9 _autoDepthStencil;
        private Direct3DSurface9 _depthStencil;
        private Direct3DSurface9 _renderTarget;

        internal Direct3DDevice9(IntPtr window, ref PresentParameters parameters)
        {
            _window = window;
            CreatePrimarySurfaces(ref parameters);
        }

        private void CreatePrimarySurfaces(ref PresentParameters parameters)
        {
            IntPtr window = parameters.DeviceWindow != IntPtr.Zero ? parameters.DeviceWindow : _window;
            _swapChain = new Direct3DSwapChain9(parameters.BackBufferWidth, parameters.BackBufferHeight, window);
            _renderTarget = _swapChain.BackBuffer;
            Rectangle size = _swapChain.BackBuffer.Region;
            _autoDepthStencil = parameters.EnableAutoDepthStencil
                ? new Direct3DSurface9((uint)size.Width, (uint)size.Height, (PixelFormat)parameters.AutoDepthStencilFormat)
                : null;
            _depthStencil = _autoDepthStencil;
        }

        public HResult TestCooperativeLevel()
        {
            // Always Ok, so the device is never reported lost or needing a reset, unlike Direct3D,
            // which returns D3DERR_DEVICELOST or D3DERR_DEVICENOTRESET once the device is lost.
            return HResult.Ok;
        }

        /// <summary>
        /// Recreates the primary back buffer and depth surface with the new parameters.
        /// </summary>
        public HResult Reset(ref PresentParameters parameters)
        {
            // Disposes and recreates the primary surfaces without checking for other default-pool
            // resources, whereas Direct3D's Reset fails while any of them are still alive.
            _swapChain.Dispose();
            if (null != _autoDepthStencil) _autoDepthStencil.Dispose();
            CreatePrimarySurfaces(ref parameters);
            return HResult.Ok;
        }

        public HResult BeginScene()
        {
            return HResult.Ok;
        }

        public HResult EndScene()
        {
            return HResult.Ok;
        }

        public uint GetAvailableTextureMem()
        {
            return TEXTURE_MEMORY;
        }

        /// <summary>
        /// Fills the current render target with the colour (and the depth surface with the depth).
        /// </summary>
        public HResult Clear(Rectangle? region, D3DClearFlags flags, uint color, float z, uint stencil)
        {
            if ((flags & D3DClearFlags.Target) != 0) _renderTarget.Fill(region, color);
            // Without a depth surface the depth part is skipped and the call still succeeds,
            // whereas Direct3D fails a ZBuffer clear when there is no depth buffer; for D24S8 the
            // stencil byte is written on every depth clear, where Direct3D needs D3DCLEAR_STENCIL.
            if ((flags & D3DClearFlags.ZBuffer) != 0 && null != _depthStencil)
            {
                _depthStencil.Fill(region, (int)_depthStencil.Description.Format == (int)D3DFormat.D16
                    ? (uint)(z * 0xFFFF)
                    : (uint)(z * 0xFFFFFF) << 8 | stencil);
            }
            return HResult.Ok;
        }

        #region Resources

        public HResult GetSwapChain(uint index, out Direct3DSwapChain9 swapChain)
        {
            swapChain = index == 0 ? _swapChain.View() : null;
            return null == swapChain ? HResult.InvalidCall : HResult.Ok;
        }

        public HResult CreateAdditionalSwapChain(ref PresentParameters parameters, ref Direct3DSwapChain9 swapChain)
        {
            swapChain = new Direct3DSwapChain9(parameters.BackBufferWidth, parameters.BackBufferHeight, parameters.DeviceWindow);
            return HResult.Ok;
        }

        public HResult GetDepthStencilSurface(out Direct3DSurface9 surface)
        {
            surface = null == _autoDepthStencil ? null : _autoDepthStencil.View();
            return null == surface ? HResult.Fail : HResult.Ok;
        }

        public HResult CreateDepthStencilSurface(uint width, uint height, D3DFormat format, D3DMultisampleType multiSample,
            uint multisampleQuality, bool discard, out Direct3DSurface9 surface)
        {
            surface = new Direct3DSurface9(width, height, (PixelFormat)format);
            return HResult.Ok;
        }

        public HResult CreateOffscreenPlainSurface(uint width, uint height, PixelFormat format, D3DPool pool, ref Direct3DSurface9 surface)
        {
            if (0 == PixelCodec.GetPixelSize(format)) return HResult.InvalidCall;
            surface = new Direct3DSurface9(width, height, format);
            return HResult.Ok;
        }

        public HResult CreateTexture(uint width, uint height, uint levels, D3DUsage usage, PixelFormat format, D3DPool pool,
            out Direct3DTexture9 texture)
        {
            texture = null;
            // Levels, usage and pool are ignored, so no mip levels are made where Direct3D builds
            // a full chain for levels 0, and formats PixelCodec cannot size are refused even where
            // an adapter would take them.
            if (0 == width || 0 == height || 0 == PixelCodec.GetPixelSize(format)) return HResult.InvalidCall;
            texture = new Direct3DTexture9(width, height, format);
            return HResult.Ok;
        }

        public HResult CreateVertexBuffer(uint length, D3DUsage usage, uint fvf, D3DPool pool, out Direct3DVertexBuffer9 buffer)
        {
            buffer = new Direct3DVertexBuffer9(length);
            return HResult.Ok;
        }

        public HResult CreateIndexBuffer(uint length, D3DUsage usage, D3DFormat format, D3DPool pool, ref Direct3DIndexBuffer9 buffer)
        {
            buffer = new Direct3DIndexBuffer9(length);
            return HResult.Ok;
        }

        public HResult CreateVertexDeclaration(D3DVertexElement[] elements, ref Direct3DVertexDeclaration9 declaration)
        {
            declaration = new Direct3DVertexDeclaration9();
            return HResult.Ok;
        }

        public HResult CreateVertexShader(IntPtr function, ref Direct3DVertexShader9 shader)
        {
            if (IntPtr.Zero == function) return HResult.InvalidCall;
            shader = new Direct3DVertexShader9();
            return HResult.Ok;
        }

        public HResult CreatePixelShader(IntPtr function, out Direct3DPixelShader9 shader)
        {
            shader = IntPtr.Zero == function ? null : new Direct3DPixelShader9();
            return null == shader ? HResult.InvalidCall : HResult.Ok;
        }

        #endregion

        #region States and drawing

        public HResult SetStreamSource(uint stream, Direct3DVertexBuffer9 buffer, uint offset, uint stride)
        {
            return HResult.Ok;
        }

        public HResult SetIndices(Direct3DIndexBuffer9 buffer)
        {
            return HResult.Ok;
        }

        public HResult SetVertexDeclaration(Direct3DVertexDeclaration9 declaration)
        {
            return HResult.Ok;
        }

        public HResult DrawIndexedPrimitive(PrimitiveType primitiveType, int baseVertexIndex, uint minVertexIndex, uint numVertices,
            uint startIndex, uint primitiveCount)
        {
            return HResult.Ok;
        }

        /// <summary>
        /// Makes a surface the target that drawing and <see cref="Clear"/> go to.
        /// </summary>
        public HResult SetRenderTarget(uint index, Direct3DSurface9 surface)
        {
            if (index != 0 || null == surface) return HResult.InvalidCall;
            _renderTarget = surface;
            return HResult.Ok;
        }

        public HResult SetDepthStencilSurface(Direct3DSurface9 surface)
        {
            _depthStencil = surface;
            return HResult.Ok;
        }

        public HResult SetRenderState(D3DRenderState state, uint value)
        {
            return HResult.Ok;
        }

        public HResult SetSamplerState(uint sampler, D3DSamplerState state, uint value)
        {
            return HResult.Ok;
        }

        public HResult SetTexture(uint stage, Direct3DTexture9 texture)
        {
            return HResult.Ok;
        }

        public HResult SetScissorRect(Rectangle rect)
        {
            return HResult.Ok;
        }

        public HResult SetVertexShader(Direct3DVertexShader9 shader)
        {
            return HResult.Ok;
        }

        public HResult SetPixelShader(Direct3DPixelShader9 shader)
        {
            return HResult.Ok;
        }

        public unsafe HResult SetTransform(D3DTransformState state, float* matrix)
        {
            return HResult.Ok;
        }

        public HResult DrawPrimitive(PrimitiveType primitiveType, uint startVertex, uint primitiveCount)
        {
            return HResult.Ok;
        }

        public unsafe HResult SetShaderConstantF(ShaderType shaderType, uint startRegister, float* data, uint vector4fCount)
        {
            return HResult.Ok;
        }

        public unsafe HResult SetShaderConstantI(ShaderType shaderType, uint startRegister, int* data, uint vector4iCount)
        {
            return HResult.Ok;
        }

        public unsafe HResult SetShaderConstantB(ShaderType shaderType, uint startRegister, int* data, uint boolCount)
        {
            return HResult.Ok;
        }

        #endregion
    }
}
