// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// A surface: memory of its size and format. A surface that a texture, a swap chain or the
    /// device hands out is a view of memory that its holder frees.
    /// </summary>
    public sealed class Direct3DSurface9 : IDisposable
    {
        private readonly uint _width;
        private readonly uint _height;
        private readonly PixelFormat _format;
        private readonly int _pitch;
        private IntPtr _bits;
        private readonly bool _ownsMemory;
        private Bitmap _dcBitmap;
        private Graphics _dcGraphics;
        private IntPtr _dc;

        internal Direct3DSurface9(uint width, uint height, PixelFormat format)
        {
            _width = width;
            _height = height;
            _format = format;
            _pitch = (int)width * Math.Max(1, PixelCodec.GetPixelSize(format));
            _bits = Marshal.AllocHGlobal(Math.Max(1, _pitch * (int)height));
            _ownsMemory = true;
            unsafe
            {
                byte* bits = (byte*)_bits;
                for (int n = 0; n < _pitch * (int)height; n++) bits[n] = 0;
            }
        }

        private Direct3DSurface9(Direct3DSurface9 owner)
        {
            _width = owner._width;
            _height = owner._height;
            _format = owner._format;
            _pitch = owner._pitch;
            _bits = owner._bits;
        }

        /// <summary>
        /// A surface over the same memory, which its holder frees.
        /// </summary>
        internal Direct3DSurface9 View()
        {
            return new Direct3DSurface9(this);
        }

        internal IntPtr Bits
        {
            get { return _bits; }
        }

        internal int Pitch
        {
            get { return _pitch; }
        }

        internal Rectangle Region
        {
            get { return new Rectangle(0, 0, (int)_width, (int)_height); }
        }

        public SurfaceDesc Description
        {
            get { return new SurfaceDesc { Width = _width, Height = _height, Format = _format }; }
        }

        public HResult LockRect(Rectangle rect, D3DLock flags, ref D3DLockedRect lockedRect)
        {
            if (!Region.Contains(rect)) return HResult.InvalidCall;
            lockedRect.Pitch = _pitch;
            lockedRect.pBits = _bits + rect.Y * _pitch + rect.X * PixelCodec.GetPixelSize(_format);
            return HResult.Ok;
        }

        public HResult UnlockRect()
        {
            return HResult.Ok;
        }

        /// <summary>
        /// Gives a GDI+ device context over a bitmap copy of this surface (32-bit formats only);
        /// <see cref="ReleaseDC"/> copies what was drawn back in the surface's format.
        /// libgdiplus draws a Format32bppArgb bitmap made over outside memory into a copy of its
        /// own, so the bitmap keeps its own memory and the pixels are copied both ways.
        /// </summary>
        public HResult GetDC(out IntPtr hdc)
        {
            hdc = IntPtr.Zero;
            if (PixelCodec.GetPixelSize(_format) != 4 || null != _dcBitmap) return HResult.InvalidCall;
            _dcBitmap = new Bitmap((int)_width, (int)_height,
                _format == PixelFormat.A8R8G8B8 ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            CopyDCBitmap(ImageLockMode.WriteOnly);
            _dcGraphics = Graphics.FromImage(_dcBitmap);
            hdc = _dc = _dcGraphics.GetHdc();
            return HResult.Ok;
        }

        /// <summary>
        /// Ends the drawing that <see cref="GetDC"/> began. It takes the context that GetDC gave, or
        /// that of a Graphics made from it with Graphics.FromHdc: under libgdiplus that Graphics
        /// gives a handle of its own.
        /// </summary>
        public HResult ReleaseDC(IntPtr hdc)
        {
            if (null == _dcBitmap) return HResult.InvalidCall;
            _dcGraphics.ReleaseHdc(_dc);
            _dcGraphics.Dispose();
            CopyDCBitmap(ImageLockMode.ReadOnly);
            _dcBitmap.Dispose();
            _dcBitmap = null;
            return HResult.Ok;
        }

        /// <summary>
        /// Copies the surface's memory into the DC's bitmap (WriteOnly) or back (ReadOnly).
        /// </summary>
        private unsafe void CopyDCBitmap(ImageLockMode mode)
        {
            BitmapData data = _dcBitmap.LockBits(Region, mode, _dcBitmap.PixelFormat);
            for (int y = 0; y < _height; y++)
            {
                byte* surfaceRow = (byte*)_bits + y * _pitch, bitmapRow = (byte*)data.Scan0 + y * data.Stride;
                if (mode == ImageLockMode.WriteOnly) Buffer.MemoryCopy(surfaceRow, bitmapRow, _pitch, _pitch);
                else Buffer.MemoryCopy(bitmapRow, surfaceRow, _pitch, _pitch);
            }
            _dcBitmap.UnlockBits(data);
        }

        /// <summary>
        /// Fills a region (or the whole surface) with one value: a colour or a depth.
        /// </summary>
        internal unsafe void Fill(Rectangle? region, uint argb)
        {
            Rectangle rect = Rectangle.Intersect(region ?? Region, Region);
            int size = PixelCodec.GetPixelSize(_format);
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                byte* row = (byte*)_bits + y * _pitch;
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    if ((int)_format == (int)D3DFormat.D16) *(ushort*)(row + x * 2) = (ushort)argb;
                    else if ((int)_format == (int)D3DFormat.D24S8) *(uint*)(row + x * 4) = argb;
                    else PixelCodec.Write(row + x * size, _format, argb);
                }
            }
        }

        public void Dispose()
        {
            if (_ownsMemory && IntPtr.Zero != _bits)
            {
                Marshal.FreeHGlobal(_bits);
            }
            _bits = IntPtr.Zero;
        }
    }
}
