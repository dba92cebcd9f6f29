using System.Runtime.InteropServices;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// A native object that stands where D3DX expects a device: its first slot is the native
    /// object's table pointer, and at offset 4 it keeps the GCHandle of the
    /// <see cref="ShaderConstantCallback"/> to which Module1's ProxySet*ShaderConstant* functions
    /// forward the constants that D3DX sets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct D3DDeviceProxy
    {
    }

    /// <summary>
    /// A native include handler for D3DX: at offset 4 it keeps the GCHandle of the
    /// <see cref="D3DXShaderInclude"/> to which Module1's OpenShaderInclude and CloseShaderInclude
    /// forward.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeShaderInclude
    {
    }
}
