/*
 * Wraps a Direct3D 9 surface and moves pixels between it and managed arrays or System.Drawing
 * bitmaps. Size and pixel format are read once at construction and cached. The SetData and GetData
 * overloads fill in defaults, such as the whole surface or the whole array, and all end in
 * SetGetData. SetGetData checks the region, the array bounds and the element size, then writes
 * with D3DX LoadSurfaceFromMemory or reads through a temporary system-memory surface copied row by
 * row. The bitmap methods follow the same pattern around Bitmap.LockBits. LockGraphics and
 * UnlockGraphics form a pair that lets GDI+ draw on the surface's device context.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.Debugging;
using SDd = System.Drawing;
using D3d = Vortex.Interop.Direct3D;
using PixelFormat = Vortex.Interop.Direct3D.PixelFormat;
using System.Runtime.InteropServices;

namespace Vortex.Drawing
{
    public sealed class Surface
    {
        #region Fields

        /// <summary>
        /// Owning device, used only to create the temporary system-memory surfaces that reads go
        /// through.
        /// </summary>
        private DrawingDevice _device;
        private Direct3DSurface9 _surface;
        /// <summary>
        /// Cached from the surface description at construction and never refreshed; Region and
        /// every bounds check rely on it.
        /// </summary>
        private Size _size;
        private PixelFormat _format;
        /// <summary>
        /// Raised on each successful GetDC in LockGraphics and lowered on each successful ReleaseDC
        /// in UnlockGraphics.
        /// </summary>
        private int _lockCount;
        
        #endregion

        #region Construction

        /// <summary>
        /// The description is queried once here. Its unsigned width and height are cast to int for
        /// the cached Size.
        /// </summary>
        internal Surface(DrawingDevice device, Direct3DSurface9 surface)
        {
            _device = device;
            _surface = surface;
            SurfaceDesc desc = _surface.Description;
            _size = new Size((int)desc.Width, (int)desc.Height);
            _format = desc.Format;
        }

        /// <summary>
        /// Disposes the native surface, while the cached size and format stay in place.
        /// </summary>
        internal void Free()
        {
            _surface.Dispose();
        }
        #endregion

        #region Properties
        internal Direct3DSurface9 ApiRef
        {
            get
            {
                return _surface;
            }
        }

        public Size Size
        {
            get
            {
                return _size;
            }
        }

        /// <summary>
        /// Whole surface anchored at the origin, for example (0, 0, 256, 128) for a 256x128
        /// surface. It serves both as the default region and as the bounds every region argument
        /// must fit in.
        /// </summary>
        public Rectangle Region
        {
            get
            {
                return new Rectangle(Point.Empty, _size);
            }
        }

        public PixelFormat Format
        {
            get
            {
                return _format;
            }
        }
        #endregion

        #region SetData / GetData

        /// <summary>
        /// Writes the whole array over the whole surface, so its length must equal width times
        /// height; SetGetData enforces this.
        /// </summary>
        public void SetData<T>(T[] data, PixelFormat dataFormat) where T : struct
        {
            if (null == data) throw new ArgumentNullException("data");
            SetData(data, 0, data.Length, dataFormat);
        }
        
        public void SetData<T>(T[] data, int startIndex, int elementCount, PixelFormat dataFormat) where T : struct
        {
            if (null == data) throw new ArgumentNullException("data");
            SetData(Region, data, startIndex, elementCount, dataFormat);
        }

        public void SetData<T>(Rectangle targetRegion, T[] data, PixelFormat dataFormat) where T : struct
        {
            if (null == data) throw new ArgumentNullException("data");
            SetData(targetRegion, data, 0, data.Length, dataFormat);
        }
        
        public void SetData<T>(Rectangle region, T[] data, int startIndex, int elementCount, PixelFormat dataFormat) where T : struct
        {
            SetGetData(true, region, data, startIndex, elementCount, dataFormat);
        }
        
        /// <summary>
        /// Allocates one element per pixel of the whole surface, for example 2048 elements for
        /// 64x32, and fills it through the array overload.
        /// </summary>
        public T[] GetData<T>(PixelFormat dataFormat) where T : struct
        {
            Rectangle region = new Rectangle(Point.Empty, Size);
            T[] ret = new T[region.Width * region.Height];
            GetData(ret, dataFormat);
            return ret;
        }

        /// <summary>
        /// An empty region is rejected here because a zero or negative side would make the
        /// width-times-height allocation below empty or invalid.
        /// </summary>
        public T[] GetData<T>(Rectangle sourceRegion, PixelFormat dataFormat) where T : struct
        {
            if (sourceRegion.Width <= 0 || sourceRegion.Height <= 0)
            {
                throw new ArgumentException(string.Format("Specified region '{0}' is empty", sourceRegion));
            }
            T[] ret = new T[sourceRegion.Width * sourceRegion.Height];
            GetData(sourceRegion, ret, dataFormat);
            return ret;
        }

        public void GetData<T>(T[] data, PixelFormat dataFormat) where T : struct
        {
            if (null == data) throw new ArgumentNullException("data");
            GetData(data, 0, data.Length, dataFormat);
        }

        public void GetData<T>(T[] data, int startIndex, int elementCount, PixelFormat dataFormat) where T : struct
        {
            if (null == data) throw new ArgumentNullException("data");
            GetData(Region, data, startIndex, elementCount, dataFormat);
        }
        
        public void GetData<T>(Rectangle region, T[] data, PixelFormat dataFormat) where T : struct
        {
            if (null == data) throw new ArgumentNullException("data");
            GetData(region, data, 0, data.Length, dataFormat);
        }

        /// <summary>
        /// The region's pixels fill data from startIndex on, in row-major order with rows packed
        /// end to end.
        /// </summary>
        public void GetData<T>(Rectangle region, T[] data, int startIndex, int elementCount, PixelFormat dataFormat) where T : struct
        {
            if (null == data) throw new ArgumentNullException("data");
            SetGetData(false, region, data, startIndex, elementCount, dataFormat);
        }


        /// <summary>
        /// Shared core of every SetData and GetData overload. The region must lie inside the
        /// surface and have positive sides. startIndex plus elementCount must not pass the array
        /// end. elementCount must equal region width times height, so a 10x4 region needs exactly
        /// 40 elements.
        /// </summary>
        private unsafe void SetGetData<T>(bool setOperation, Rectangle region, T[] data, int startIndex, int elementCount, PixelFormat dataFormat) where T : struct
        {
            if (data == null) throw new ArgumentException("data");
            if (!Region.Contains(region) || region.Width <= 0 || region.Height <= 0)
            {
                throw new ArgumentException(string.Format("Specified region {0} for SetData is empty is out of texture bounds {1}", region, Region));
            }
            if (elementCount + startIndex > data.Length)
            {
                throw new ArgumentException(string.Format("Array index out of range. Length = {0}, but startIndex = {1}, elementCount = {2}", data.Length, startIndex, elementCount));
            }
            if (elementCount != region.Width * region.Height)
            {
                throw new ArgumentException(String.Format("Invalid element count. Element count specified = {0}, but required count = {1} ({2} x {3})", elementCount, region.Width * region.Height, region.Width, region.Height));
            }

            // Same size as region but at the origin. It describes the packed array and the
            // temporary surface, which both start at their own first pixel.
            Rectangle virtualRegion = new Rectangle(Point.Empty, region.Size);

            // T must be exactly one pixel wide in the requested format, for example a 4-byte
            // struct for a 32-bit format. The byte pitch and the copy loop below count in whole
            // elements of T.
            int structSize = Marshal.SizeOf(typeof(T));
            int pixelSize = ImageHelper.GetPixelSize(dataFormat);
            if (structSize != pixelSize)
            {
                throw new ArgumentException(string.Format("Data structure '{0}' has size '{1}' which is not equal to pixel size'{2}' of format {3}", typeof(T).FullName, structSize, pixelSize, dataFormat));
            }
            
            // The array is pinned so its address stays fixed while the native calls and the copy
            // loop use the raw pointer, which starts at the element startIndex.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                void* pData = Marshal.UnsafeAddrOfPinnedArrayElement(data, startIndex).ToPointer();

                HResult hr;
                if (setOperation)
                {
                    // The source pitch is region width times element size, because the array holds
                    // its rows packed with no padding. D3DX converts from dataFormat into the
                    // surface's own format during the load.
                    hr = D3DX.LoadSurfaceFromMemory(_surface, region, pData, dataFormat, (uint)(region.Width * structSize), virtualRegion, D3DX.Default, 0);
                    Watcher.AssertCritical(hr, "LoadSurfaceFromMemory for set T[] data");
                }
                else
                {
                    Direct3DSurface9 tmpSurface = default(Direct3DSurface9);
                    // The temporary surface takes dataFormat, so LoadSurfaceFromSurface below does
                    // any format conversion. System memory lets it be locked and read by the CPU.
                    hr = _device.ApiRef.CreateOffscreenPlainSurface((uint)region.Width, (uint)region.Height, dataFormat, D3DPool.SystemMemory, ref tmpSurface);
                    Watcher.AssertCritical(hr, "CreateOffscreenPlainSurface for get get[] data");
                    try
                    {
                        hr = D3DX.LoadSurfaceFromSurface(tmpSurface, virtualRegion, _surface, region, D3DX.Default, 0);
                        Watcher.AssertCritical(hr, "LoadSurfaceFromMemory for get T[] data");

                        D3DLockedRect lr = default(D3DLockedRect);
                        hr = tmpSurface.LockRect(virtualRegion, D3DLock.ReadOnly, ref lr);
                        Watcher.AssertCritical(hr, "Unable to lock temp surface");
                        // Rows are copied one at a time because the locked pitch can be wider than
                        // a packed row. For 10 pixels of 4 bytes, 40 bytes are copied per row and
                        // src then advances by the full Pitch.
                        byte* src = (byte*)lr.pBits;
                        byte* dst = (byte*)pData;
                        int rowSize = structSize * virtualRegion.Width;
                        for (int row = 0; row < virtualRegion.Height; row++)
                        {
                            for (int i = 0; i < rowSize; i++)
                            {
                                dst[i] = src[i];
                            }
                            dst += rowSize;
                            src += lr.Pitch;
                        }
                        // Unlocking comes before the finally block disposes the temporary surface.
                        tmpSurface.UnlockRect();
                    }
                    finally
                    {
                        tmpSurface.Dispose();
                    }
                }
            }
            finally
            {
                // Unpins the array whether or not the native calls succeeded.
                handle.Free();
            }
        }
        #endregion

        #region SetBitmapData / GetBitmapData

        public void GetBitmapData(SDd.Bitmap targetBitmap)
        {
            GetBitmapData(targetBitmap, Region);
        }

        public void GetBitmapData(SDd.Bitmap targetBitmap, Rectangle source)
        {
            if (null == targetBitmap) throw new ArgumentNullException("targetBitmap");
            GetBitmapData(new Rectangle(Point.Empty, targetBitmap.Size), targetBitmap, source);
        }

        /// <summary>
        /// Copies sourceRegion of the surface into targetRegion of the bitmap. sourceRegion must
        /// lie inside the surface and targetRegion inside the bitmap. The Direct3D format matching
        /// the bitmap's pixel format is used for the temporary surface, so the final copy is a
        /// plain byte copy.
        /// </summary>
        public unsafe void GetBitmapData(Rectangle targetRegion, SDd.Bitmap targetBitmap, Rectangle sourceRegion)
        {
            if (null == targetBitmap) throw new ArgumentNullException("targetBitmap");
            Rectangle targetVirtualRegion = new Rectangle(Point.Empty, targetBitmap.Size);
            if (!Region.Contains(sourceRegion))
            {
                throw new ArgumentException(string.Format("Source region '{0}' is out of range surface region '{1}'", sourceRegion, Region));
            }
            if (!targetVirtualRegion.Contains(targetRegion))
            {
                throw new ArgumentException(string.Format("Target region '{0}' is out of range taret bitmap region '{1}'", targetRegion, targetVirtualRegion));
            }

            Vortex.Interop.Direct3D.PixelFormat pixelFormat = ImageHelper.FindMatchingFormat(targetBitmap.PixelFormat);
            if (pixelFormat == PixelFormat.Unknown)
            {
                throw new ArgumentException(string.Format("Bitmap format '{0}' can't be reslved from surface format '{1}'", targetBitmap.PixelFormat, Format));
            }

            Rectangle tempRegion = new Rectangle(Point.Empty, targetRegion.Size);
            HResult hr;
            Direct3DSurface9 tempSurface = default(Direct3DSurface9);
            // The temporary surface has the target's size. When sourceRegion and targetRegion
            // differ in size, D3DX resamples during the load into it.
            hr = _device.ApiRef.CreateOffscreenPlainSurface((uint)targetRegion.Width, (uint)targetRegion.Height, pixelFormat, D3DPool.SystemMemory, ref tempSurface);
            Watcher.AssertCritical(hr, "CreateOffscreenPlainSurface for get GetBitmapData data");
            try
            {
                hr = D3DX.LoadSurfaceFromSurface(tempSurface, tempRegion, _surface, sourceRegion, D3DX.Default, 0);
                Watcher.AssertCritical(hr, "LoadSurfaceFromMemory for get GetBitmapData data"); 
                D3DLockedRect lr = default(D3DLockedRect);
                hr = tempSurface.LockRect(tempRegion, D3DLock.ReadOnly, ref lr);
                Watcher.AssertCritical(hr, "Unable to lock temp surface");
                byte* src = (byte*)lr.pBits;
                // Only targetRegion of the bitmap is locked, so Scan0 points at its top-left pixel
                // and Stride steps between its rows.
                BitmapData bd = targetBitmap.LockBits(targetRegion, ImageLockMode.WriteOnly, targetBitmap.PixelFormat);
                byte* dst = (byte*)bd.Scan0.ToPointer();
                // Bytes per row come from the Direct3D pixel size. The rows advance separately by
                // bitmap Stride and surface Pitch, since either may include padding.
                int scanLine = ImageHelper.GetPixelSize(pixelFormat) * tempRegion.Width;
                for (int y = 0; y < tempRegion.Height; y++)
                {
                    for (int x = 0; x < scanLine; x++)
                    {
                        *(dst + x) = *(src + x);
                    }

                    dst += bd.Stride;
                    src += lr.Pitch;
                }
                targetBitmap.UnlockBits(bd);
                tempSurface.UnlockRect();
            }
            finally
            {
                tempSurface.Dispose();
            }
        }

        public Bitmap ToBitmap()
        {
            return ToBitmap(Region);
        }

        /// <summary>
        /// The bitmap takes the size of the source rectangle, so no scaling takes place.
        /// </summary>
        public Bitmap ToBitmap(Rectangle source)
        {
            return ToBitmap(source.Size, source);
        }

        /// <summary>
        /// Creates a bitmap of bitmapSize in the GDI+ format matching the surface format and fills
        /// it from source. For a 100x50 source and a 200x100 bitmap, the content is scaled by two
        /// in both directions. A surface format without a GDI+ match raises an exception instead.
        /// </summary>
        public Bitmap ToBitmap(Size bitmapSize, Rectangle source)
        {
            if (bitmapSize.Width < 1 || bitmapSize.Height < 1)
            {
                throw new ArgumentException("Bitmap size components (width, height) should be greater than 1");
            }
            if (Region.Contains(source))
            {
                SDd.Imaging.PixelFormat pformatDest = ImageHelper.FindMatchingFormat(Format);
                if (pformatDest != SDd.Imaging.PixelFormat.Undefined)
                {
                    Bitmap newBitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height, pformatDest);
                    GetBitmapData(new Rectangle(Point.Empty, bitmapSize), newBitmap, source);
                    return newBitmap;
                }
                else
                {
                    throw new Exception(string.Format("Surface with format {0} can't be blitted to bitmap", Format));
                }
            }
            else
            {
                throw new ArgumentException(string.Format("Region {0} is out of surface region {1}", source, Region));
            }
        }

        public void SetBitmapData(SDd.Bitmap sourceBitmap)
        {
            SetBitmapData(Region, sourceBitmap);
        }

        public void SetBitmapData(Rectangle targetRegion, SDd.Bitmap sourceBitmap)
        {
            if (null == sourceBitmap) throw new ArgumentNullException("bitmap");
            SetBitmapData(targetRegion, sourceBitmap, new Rectangle(Point.Empty, sourceBitmap.Size));
        }
        
        /// <summary>
        /// sourceRegion must lie inside the bitmap and targetRegion inside the surface. D3DX
        /// resamples when their sizes differ.
        /// </summary>
        public unsafe void SetBitmapData(Rectangle targetRegion, SDd.Bitmap sourceBitmap, Rectangle sourceRegion)
        {
            Rectangle srcBitmapExtent = new Rectangle(Point.Empty, sourceBitmap.Size);
            if (!srcBitmapExtent.Contains(sourceRegion)) { throw new ArgumentException("Source " + sourceRegion + " is out of bitmap extent " + srcBitmapExtent ); }
            if (!Region.Contains(targetRegion)) { throw new ArgumentException("Target " + targetRegion + " is out of texture extent " + Region); }

            Bitmap tempBitmap = null;
            Vortex.Interop.Direct3D.PixelFormat pixelFormat = ImageHelper.FindMatchingFormat(sourceBitmap.PixelFormat);
            // A bitmap whose format has no Direct3D match is redrawn into a 32bpp ARGB copy of the
            // same size, and the lookup runs again on that copy. The caller's bitmap is never
            // changed.
            if (pixelFormat == PixelFormat.Unknown)
            {
                tempBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, SDd.Imaging.PixelFormat.Format32bppArgb);
                using (SDd.Graphics G = SDd.Graphics.FromImage(tempBitmap))
                {
                    G.DrawImageUnscaled(sourceBitmap, 0, 0);
                }
                sourceBitmap = tempBitmap;
                pixelFormat = ImageHelper.FindMatchingFormat(tempBitmap.PixelFormat);
            }
                        
            // Only sourceRegion is locked, so the source rectangle passed to D3DX below is
            // relative to that locked block and starts at the origin. Stride gives the row pitch.
            BitmapData bd = sourceBitmap.LockBits(sourceRegion, ImageLockMode.ReadOnly, sourceBitmap.PixelFormat);
            try
            {
                HResult hr = D3DX.LoadSurfaceFromMemory(_surface, targetRegion, (void*)bd.Scan0, pixelFormat, (uint)bd.Stride, new Rectangle(Point.Empty, sourceRegion.Size), D3DX.Default, 0);
                Watcher.AssertCritical(hr, "LoadSurfaceFromMemory for setting surface data from bitmap");
            }
            finally
            {
                // Unlocks the bitmap and disposes any temporary converted copy even if the load
                // failed.
                sourceBitmap.UnlockBits(bd);
            
                if (null != tempBitmap)
                {
                    tempBitmap.Dispose();
                }
            }
        }
        #endregion

        #region LockGraphics, UnlockGraphics

        /// <summary>
        /// Returns null when GetDC fails. Any non-null result must be handed back to UnlockGraphics
        /// so the device context is released.
        /// </summary>
        public SDd.Graphics LockGraphics()
        {
            IntPtr hdc;
            if (_surface.GetDC(out hdc).IsSuccess)
            {
                _lockCount++;
                return SDd.Graphics.FromHdc(hdc);
            }
            return null;
        }

        /// <summary>
        /// Counterpart of LockGraphics; it expects the Graphics that LockGraphics returned.
        /// </summary>
        public void UnlockGraphics(SDd.Graphics graphics)
        {
            if (null == graphics) throw new ArgumentNullException("graphics");
            // The graphics lets go of its context and is disposed, which flushes its drawing. The
            // count is decremented only when ReleaseDC succeeds; a failure is only logged, so the
            // count stays raised.
            IntPtr hdc = graphics.GetHdc();
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();
            if (_surface.ReleaseDC(hdc).IsSuccess)
            {
                _lockCount--;
            }
            else
            {
                Log.Warning("Unsuccessful unlocking of surface");
            }
        }
        #endregion
    }
}
