// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// Reads and writes single pixels of the formats the stand-in keeps, as 0xAARRGGBB.
    /// </summary>
    internal static class PixelCodec
    {
        public static int GetPixelSize(PixelFormat format)
        {
            switch ((int)format)
            {
                case (int)PixelFormat.A8R8G8B8:
                case (int)PixelFormat.X8R8G8B8:
                case (int)D3DFormat.D24S8:
                    return 4;
                case (int)PixelFormat.R8G8B8:
                    return 3;
                case (int)PixelFormat.R5G6B5:
                case (int)PixelFormat.X1R5G5B5:
                case (int)PixelFormat.A1R5G5B5:
                case (int)D3DFormat.D16:
                    return 2;
                // Any other format gives 0 bytes in this stub, while Direct3D 9 gives its other
                // formats a size too, such as 2 bytes for A4R4G4B4.
                default:
                    return 0;
            }
        }

        public static unsafe uint Read(byte* pixel, PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.A8R8G8B8:
                    return *(uint*)pixel;
                case PixelFormat.X8R8G8B8:
                    return *(uint*)pixel | 0xFF000000;
                case PixelFormat.R8G8B8:
                    return 0xFF000000 | (uint)pixel[2] << 16 | (uint)pixel[1] << 8 | pixel[0];
                case PixelFormat.R5G6B5:
                {
                    uint v = *(ushort*)pixel;
                    return 0xFF000000 | Expand(v >> 11, 5) << 16 | Expand((v >> 5) & 0x3F, 6) << 8 | Expand(v & 0x1F, 5);
                }
                default:
                {
                    uint v = *(ushort*)pixel;
                    uint alpha = format == PixelFormat.A1R5G5B5 && (v & 0x8000) == 0 ? 0u : 0xFF000000;
                    return alpha | Expand((v >> 10) & 0x1F, 5) << 16 | Expand((v >> 5) & 0x1F, 5) << 8 | Expand(v & 0x1F, 5);
                }
            }
        }

        public static unsafe void Write(byte* pixel, PixelFormat format, uint argb)
        {
            uint r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
            switch (format)
            {
                case PixelFormat.A8R8G8B8:
                case PixelFormat.X8R8G8B8:
                    *(uint*)pixel = argb;
                    break;
                case PixelFormat.R8G8B8:
                    pixel[0] = (byte)b;
                    pixel[1] = (byte)g;
                    pixel[2] = (byte)r;
                    break;
                case PixelFormat.R5G6B5:
                    *(ushort*)pixel = (ushort)((r >> 3) << 11 | (g >> 2) << 5 | b >> 3);
                    break;
                default:
                    *(ushort*)pixel = (ushort)((argb >> 31) << 15 | (r >> 3) << 10 | (g >> 3) << 5 | b >> 3);
                    break;
            }
        }

        private static uint Expand(uint value, int bits)
        {
            return (value << (8 - bits)) | (value >> (2 * bits - 8));
        }
    }
}
