// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).
// The Direct3D 9 and D3DX enums the engine names, with Direct3D's own numbers.

using System;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// Pixel formats (D3DFORMAT) of surfaces and textures.
    /// </summary>
    public enum PixelFormat
    {
        Unknown = 0,
        R8G8B8 = 20,
        A8R8G8B8 = 21,
        X8R8G8B8 = 22,
        R5G6B5 = 23,
        X1R5G5B5 = 24,
        A1R5G5B5 = 25,
        Default = X8R8G8B8,
        DefaultAlpha = A8R8G8B8
    }

    public enum D3DFormat
    {
        Unknown = 0,
        X8R8G8B8 = 22,
        D24S8 = 75,
        D16 = 80,
        Index16 = 101
    }

    [Flags]
    public enum D3DClearFlags
    {
        /// <summary>
        /// Direct3D's D3DCLEAR_STENCIL (4) is not declared here, so the stub device's Clear writes
        /// the stencil byte together with the depth instead of on request.
        /// </summary>
        Target = 1,
        ZBuffer = 2,
        ZBufferTarget = Target | ZBuffer
    }

    public enum D3DDeclType : byte
    {
        Float2 = 1,
        Float3 = 2,
        D3dColor = 4,
        Unused = 17
    }

    public enum D3DDeclUsage : byte
    {
        Position = 0,
        TexCoord = 5,
        Color = 10
    }

    [Flags]
    public enum D3DDeviceCreateFlags
    {
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProccessing = 0x40,
        Pure_HardwareVp = 0x10 | HardwareVertexProccessing
    }

    public enum D3DDeviceType
    {
        Hardware = 1
    }

    [Flags]
    public enum D3DLock
    {
        ReadOnly = 0x10
    }

    [Flags]
    public enum D3DLockFlags
    {
        Discard = 0x2000,
        D3DLOCK_DISCARD = Discard
    }

    public enum D3DMultisampleType
    {
        None = 0
    }

    public enum D3DPool
    {
        Default = 0,
        D3DPOOL_DEFAULT = Default,
        Managed = 1,
        SystemMemory = 2
    }

    public enum D3DPresentInterval : uint
    {
        One = 1,
        Immediate = 0x80000000
    }

    public enum D3DSwapEffect
    {
        Flip = 2,
        Copy = 3
    }

    [Flags]
    public enum D3DUsage
    {
        RenderTarget = 0x1,
        D3DUSAGE_WRITEONLY = 0x8,
        DynamicWriteonly = 0x200 | D3DUSAGE_WRITEONLY
    }

    public enum D3DXImageFilter : uint
    {
        Automatic = 0xFFFFFFFF
    }

    [Flags]
    public enum DeviceCapabilities
    {
        PureDeviceSupport = 0x00100000
    }

    [Flags]
    public enum TextureOpCaps
    {
        POW2 = 0x2,
        SquareOnly = 0x20,
        NonPow2Conditional = 0x100
    }

    /// <summary>
    /// Pixel shader profiles: the major version in the high 16 bits, the minor in the low 16.
    /// </summary>
    public enum PixelShaderProfile
    {
        Ps_2_0 = 0x00020000
    }

    /// <summary>
    /// Vertex shader profiles: the major version in the high 16 bits, the minor in the low 16.
    /// </summary>
    public enum VertexShaderProfile
    {
        Vs_2_0 = 0x00020000
    }

    public enum D3DBlend
    {
        Zero = 1,
        One = 2,
        SrcColor = 3,
        InvSrcColor = 4,
        SrcAlpha = 5,
        InvSrcAlpha = 6,
        DestAlpha = 7,
        InvDestAlpha = 8,
        DestColor = 9,
        InvDestColor = 10
    }

    public enum D3DCmpFunc
    {
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }

    public enum D3DRenderState
    {
        ZEnable = 7,
        ZWriteEnable = 14,
        AlphaTestEnable = 15,
        SrcBlend = 19,
        DestBlend = 20,
        ZFunc = 23,
        AlphaRef = 24,
        AlphaFunc = 25,
        AlphaBlendEnable = 27,
        TextureFactor = 60,
        BlendOp = 171,
        ScissorTestEnable = 174
    }

    public enum D3DSamplerState
    {
        MagFilter = 5,
        MinFilter = 6
    }

    public enum D3DTransformState
    {
        World = 256
    }

    public enum ShaderType
    {
        Vertex,
        Pixel
    }
}
