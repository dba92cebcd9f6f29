// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).
// The Direct3D 9 structures the engine fills in or reads.

using System;
using System.Runtime.InteropServices;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// Only part of D3DPRESENT_PARAMETERS: it has no back-buffer count, multisample type or
    /// full-screen refresh rate.
    /// </summary>
    public struct PresentParameters
    {
        public uint BackBufferWidth;
        public uint BackBufferHeight;
        public D3DFormat BackBufferFormat;
        public D3DSwapEffect SwapEffect;
        public IntPtr DeviceWindow;
        public bool Windowed;
        public bool EnableAutoDepthStencil;
        public D3DFormat AutoDepthStencilFormat;
        public uint Flags;
        public D3DPresentInterval PresentationInterval;
    }

    public struct D3DCaps
    {
        public DeviceCapabilities DevCaps;
        public TextureOpCaps TextureCaps;
        public uint MaxTextureWidth;
        public uint MaxTextureHeight;
        public uint MaxTextureRepeat;
        public uint MaxTextureAspectRatio;
        public uint MaxDrawPrimitive;
    }

    public struct D3DAdapterIdentifier
    {
        public string AdapterName;
        public string DriverName;
    }

    public struct D3DLockedRect
    {
        public int Pitch;
        public IntPtr pBits;
    }

    public struct SurfaceDesc
    {
        public PixelFormat Format;
        public uint Width;
        public uint Height;
    }

    /// <summary>
    /// One element of a vertex declaration (D3DVERTEXELEMENT9).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct D3DVertexElement
    {
        public short Stream;
        public short Offset;
        public D3DDeclType Type;
        public byte Method;
        public D3DDeclUsage Usage;
        public byte UsageIndex;

        public D3DVertexElement(short offset, D3DDeclType type, D3DDeclUsage usage)
            : this(offset, type, usage, 0)
        {
        }

        public D3DVertexElement(short offset, D3DDeclType type, D3DDeclUsage usage, byte usageIndex)
        {
            Stream = 0;
            Offset = offset;
            Type = type;
            Method = 0;
            Usage = usage;
            UsageIndex = usageIndex;
        }

        /// <summary>
        /// The element that ends a declaration.
        /// </summary>
        public static readonly D3DVertexElement End = new D3DVertexElement { Stream = 0xFF, Type = D3DDeclType.Unused };
    }
}
