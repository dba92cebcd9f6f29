// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// The D3DX helpers the engine calls: loading textures from image files, copying pixels between
    /// memory and surfaces with format conversion, and compiling shaders (which keeps their text and
    /// learns the constants it declares).
    /// </summary>
    public static class D3DX
    {
        public const uint Default = 0xFFFFFFFF;
        public const uint Default_NonPow2 = 0xFFFFFFFE;

        private static readonly HResult InvalidData = new HResult(unchecked((int)0x88760B59));

        #region Textures and surfaces

        /// <summary>
        /// Decodes an image file (with System.Drawing) into a new texture; a size of
        /// <see cref="Default_NonPow2"/> takes the image's own.
        /// </summary>
        public static HResult CreateTextureFromFileInMemoryEx(Direct3DDevice9 device, byte[] data, uint width, uint height,
            uint mipLevels, D3DUsage usage, PixelFormat format, D3DPool pool, D3DXImageFilter filter, D3DXImageFilter mipFilter,
            uint colorKey, out Direct3DTexture9 texture)
        {
            texture = null;
            Bitmap image = null;
            Rectangle imageRegion;
            try
            {
                // Under libgdiplus data that is no image fails only when the size is read.
                image = new Bitmap(new MemoryStream(data));
                imageRegion = new Rectangle(0, 0, image.Width, image.Height);
            }
            catch (ArgumentException)
            {
                image?.Dispose();
                return InvalidData;
            }
            using (image)
            {
                width = width == Default_NonPow2 || width == Default ? (uint)imageRegion.Width : width;
                height = height == Default_NonPow2 || height == Default ? (uint)imageRegion.Height : height;
                HResult result = device.CreateTexture(width, height, 1, usage, format, pool, out texture);
                if (result.IsFailed) return result;

                Direct3DSurface9 surface;
                texture.GetSurfaceLevel(0, out surface);
                BitmapData bits = image.LockBits(imageRegion, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                unsafe
                {
                    Copy((byte*)bits.Scan0, bits.Stride, PixelFormat.A8R8G8B8, imageRegion, surface, surface.Region);
                }
                image.UnlockBits(bits);
                surface.Dispose();
                return HResult.Ok;
            }
        }

        /// <summary>
        /// Copies pixels from memory into a surface region, converting their format and stretching
        /// them to the region.
        /// </summary>
        public static unsafe HResult LoadSurfaceFromMemory(Direct3DSurface9 destSurface, Rectangle destRect, void* srcMemory,
            PixelFormat srcFormat, uint srcPitch, Rectangle srcRect, uint filter, uint colorKey)
        {
            if (0 == PixelCodec.GetPixelSize(srcFormat)) return HResult.InvalidCall;
            return Copy((byte*)srcMemory, (int)srcPitch, srcFormat, srcRect, destSurface, destRect);
        }

        /// <summary>
        /// Copies pixels between surface regions, converting their format and stretching them.
        /// </summary>
        public static unsafe HResult LoadSurfaceFromSurface(Direct3DSurface9 destSurface, Rectangle destRect,
            Direct3DSurface9 srcSurface, Rectangle srcRect, uint filter, uint colorKey)
        {
            if (!srcSurface.Region.Contains(srcRect)) return HResult.InvalidCall;
            return Copy((byte*)srcSurface.Bits, srcSurface.Pitch, srcSurface.Description.Format, srcRect, destSurface, destRect);
        }

        private static unsafe HResult Copy(byte* src, int srcPitch, PixelFormat srcFormat, Rectangle srcRect,
            Direct3DSurface9 dest, Rectangle destRect)
        {
            PixelFormat destFormat = dest.Description.Format;
            int srcSize = PixelCodec.GetPixelSize(srcFormat), destSize = PixelCodec.GetPixelSize(destFormat);
            if (!dest.Region.Contains(destRect) || srcRect.Width <= 0 || srcRect.Height <= 0) return HResult.InvalidCall;

            for (int y = 0; y < destRect.Height; y++)
            {
                int sy = srcRect.Y + y * srcRect.Height / destRect.Height;
                byte* destRow = (byte*)dest.Bits + (destRect.Y + y) * dest.Pitch + destRect.X * destSize;
                for (int x = 0; x < destRect.Width; x++)
                {
                    int sx = srcRect.X + x * srcRect.Width / destRect.Width;
                    uint argb = PixelCodec.Read(src + sy * srcPitch + sx * srcSize, srcFormat);
                    PixelCodec.Write(destRow + x * destSize, destFormat, argb);
                }
            }
            return HResult.Ok;
        }

        #endregion

        #region Shaders

        private static readonly Regex IncludePattern = new Regex(@"^[ \t]*#[ \t]*include[ \t]*([""<])([^"">]+)[>""].*$", RegexOptions.Multiline);
        private static readonly Regex ProfilePattern = new Regex(@"^(vs|ps)_\d_\d$");

        /// <summary>
        /// Compiles a shader: reads its includes through <paramref name="include"/>, checks the
        /// profile and the entry point, and keeps the text as the shader's code with a constant
        /// table of the constants the text declares. Errors come back as text in
        /// <paramref name="errors"/>.
        /// </summary>
        public static HResult CompileShader(string source, string entryPoint, string profile, D3DXShaderInclude include,
            out D3DXBuffer shader, out D3DXBuffer errors, out D3DXConstantTable constantTable)
        {
            shader = null;
            errors = null;
            constantTable = null;
            string text;
            try
            {
                text = ExpandIncludes(source, include, 0);
            }
            catch (InvalidDataException e)
            {
                errors = new D3DXBuffer(e.Message);
                return HResult.Fail;
            }
            if (!ProfilePattern.IsMatch(profile ?? string.Empty))
            {
                errors = new D3DXBuffer(string.Format("error X3539: '{0}' is not a valid target profile", profile));
                return HResult.Fail;
            }
            if (!Regex.IsMatch(text, @"\b" + Regex.Escape(entryPoint ?? string.Empty) + @"\s*\("))
            {
                errors = new D3DXBuffer(string.Format("error X3501: '{0}': entrypoint not found", entryPoint));
                return HResult.Fail;
            }
            shader = new D3DXBuffer(text);
            constantTable = new D3DXConstantTable(text, profile.StartsWith("vs") ? ShaderType.Vertex : ShaderType.Pixel);
            return HResult.Ok;
        }

        private static unsafe string ExpandIncludes(string text, D3DXShaderInclude include, int depth)
        {
            if (depth > 16) throw new InvalidDataException("error X1504: includes are nested too deeply");
            return IncludePattern.Replace(text, match =>
            {
                if (null == include) throw new InvalidDataException("error X1507: no include handler for '" + match.Groups[2].Value + "'");

                _D3DXINCLUDE_TYPE type = match.Groups[1].Value == "<" ? _D3DXINCLUDE_TYPE.D3DXINC_SYSTEM : _D3DXINCLUDE_TYPE.D3DXINC_LOCAL;
                IntPtr native = Marshal.AllocHGlobal(sizeof(NativeShaderInclude));
                IntPtr name = Marshal.StringToHGlobalAnsi(match.Groups[2].Value);
                NativeShaderInclude* nativeInclude = (NativeShaderInclude*)native;
                Module1.AssignIncludeHandle((IncludeHandleSlot*)((nint)nativeInclude + 4), include);
                try
                {
                    void* data;
                    uint bytes;
                    int hr = Module1.OpenShaderInclude(nativeInclude, type, (sbyte*)name, null, &data, &bytes);
                    if (hr < 0) throw new InvalidDataException("error X1507: failed to open source file: '" + match.Groups[2].Value + "'");
                    string content = Encoding.UTF8.GetString((byte*)data, (int)bytes);
                    Module1.CloseShaderInclude(nativeInclude, data);
                    return ExpandIncludes(content, include, depth + 1);
                }
                finally
                {
                    Module1.DeleteShaderInclude(nativeInclude, 0);
                    Marshal.FreeHGlobal(name);
                    Marshal.FreeHGlobal(native);
                }
            });
        }

        #endregion
    }

    /// <summary>
    /// A block of memory that D3DX hands back: compiled code or error text.
    /// </summary>
    public sealed class D3DXBuffer : IDisposable
    {
        private IntPtr _memory;

        internal D3DXBuffer(string text)
        {
            _memory = Marshal.StringToHGlobalAnsi(text);
        }

        public IntPtr GetBufferPointer()
        {
            return _memory;
        }

        public void Dispose()
        {
            if (IntPtr.Zero != _memory) Marshal.FreeHGlobal(_memory);
            _memory = IntPtr.Zero;
        }
    }
}
