// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).
// Textures, swap chains, buffers, declarations and shaders: memory and text, nothing is rasterised.

using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// A texture of one level, whose surface holds its pixels.
    /// </summary>
    public sealed class Direct3DTexture9 : IDisposable
    {
        private Direct3DSurface9 _surface;

        internal Direct3DTexture9(uint width, uint height, PixelFormat format)
        {
            _surface = new Direct3DSurface9(width, height, format);
        }

        public HResult GetSurfaceLevel(uint level, out Direct3DSurface9 surface)
        {
            surface = level == 0 && null != _surface ? _surface.View() : null;
            return null == surface ? HResult.InvalidCall : HResult.Ok;
        }

        public void Dispose()
        {
            if (null != _surface) _surface.Dispose();
            _surface = null;
        }
    }

    /// <summary>
    /// A swap chain: a back buffer of the window's size. Presenting shows nothing here. A swap
    /// chain that the device hands out is a view whose back buffer the device frees.
    /// </summary>
    public sealed class Direct3DSwapChain9 : IDisposable
    {
        private Direct3DSurface9 _backBuffer;
        private readonly bool _ownsBackBuffer;

        internal Direct3DSwapChain9(uint width, uint height, IntPtr window)
        {
            if (0 == width || 0 == height)
            {
                Rectangle client = Platform.WinApi.GetWindowClientRect(window);
                width = width == 0 ? (uint)Math.Max(1, client.Width) : width;
                height = height == 0 ? (uint)Math.Max(1, client.Height) : height;
            }
            _backBuffer = new Direct3DSurface9(width, height, PixelFormat.X8R8G8B8);
            _ownsBackBuffer = true;
        }

        private Direct3DSwapChain9(Direct3DSurface9 backBuffer)
        {
            _backBuffer = backBuffer;
        }

        internal Direct3DSwapChain9 View()
        {
            return new Direct3DSwapChain9(_backBuffer);
        }

        internal Direct3DSurface9 BackBuffer
        {
            get { return _backBuffer; }
        }

        public HResult GetBackBuffer(uint index, out Direct3DSurface9 backBuffer)
        {
            backBuffer = index == 0 && null != _backBuffer ? _backBuffer.View() : null;
            return null == backBuffer ? HResult.InvalidCall : HResult.Ok;
        }

        public HResult Present(Rectangle? sourceRegion, Rectangle? targetRegion, IntPtr targetWindow)
        {
            return null == _backBuffer ? HResult.InvalidCall : HResult.Ok;
        }

        public void Dispose()
        {
            if (_ownsBackBuffer && null != _backBuffer) _backBuffer.Dispose();
            _backBuffer = null;
        }
    }

    /// <summary>
    /// Memory of a vertex or an index buffer.
    /// </summary>
    public abstract class Direct3DBuffer9 : IDisposable
    {
        private IntPtr _memory;
        private readonly uint _length;

        internal Direct3DBuffer9(uint length)
        {
            _length = length;
            _memory = Marshal.AllocHGlobal((int)Math.Max(1, length));
        }

        public unsafe HResult Lock(uint offset, uint size, out void* data, D3DLockFlags flags)
        {
            data = null;
            if (IntPtr.Zero == _memory || offset + size > _length) return HResult.InvalidCall;
            data = (byte*)_memory + offset;
            return HResult.Ok;
        }

        public HResult Unlock()
        {
            return HResult.Ok;
        }

        public void Dispose()
        {
            if (IntPtr.Zero != _memory) Marshal.FreeHGlobal(_memory);
            _memory = IntPtr.Zero;
        }
    }

    public sealed class Direct3DVertexBuffer9 : Direct3DBuffer9
    {
        internal Direct3DVertexBuffer9(uint length) : base(length)
        {
        }
    }

    public sealed class Direct3DIndexBuffer9 : Direct3DBuffer9
    {
        internal Direct3DIndexBuffer9(uint length) : base(length)
        {
        }
    }

    /// <summary>
    /// A vertex declaration; the stand-in draws nothing, so it keeps no elements.
    /// </summary>
    public sealed class Direct3DVertexDeclaration9
    {
        internal Direct3DVertexDeclaration9()
        {
        }
    }

    /// <summary>
    /// A vertex shader; the stand-in runs no shader, so it keeps nothing.
    /// </summary>
    public sealed class Direct3DVertexShader9 : IDisposable
    {
        internal Direct3DVertexShader9()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A pixel shader; the stand-in runs no shader, so it keeps nothing.
    /// </summary>
    public sealed class Direct3DPixelShader9 : IDisposable
    {
        internal Direct3DPixelShader9()
        {
        }

        public void Dispose()
        {
        }
    }
}
