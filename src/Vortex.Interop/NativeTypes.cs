// The native Direct3D 9, D3DX and Win32 types that Module1's bridge functions point at. Module1 only
// passes pointers to them on (or enum values, which it passes by value), so they carry no fields here.
// _GUID, IUnknown and _EXCEPTION_POINTERS are declared because the framework's types of those names
// are not accessible.

internal struct _GUID { }
internal struct IUnknown { }
internal struct _EXCEPTION_POINTERS { }
internal struct HINSTANCE__ { }
internal struct HWND__ { }
internal struct tagPOINT { public int x; public int y; }
internal struct tagRECT { }
internal struct tagPALETTEENTRY { }
internal struct _RGNDATA { }
internal struct D3DXFLOAT16 { }
internal struct ID3DXBuffer { }
internal struct ID3DXConstantTable { }
internal struct ID3DXInclude { }
internal struct IDirect3D9 { }
internal struct IDirect3DBaseTexture9 { }
internal struct IDirect3DCubeTexture9 { }
internal struct IDirect3DDevice9 { }
internal struct IDirect3DIndexBuffer9 { }
internal struct IDirect3DPixelShader9 { }
internal struct IDirect3DQuery9 { }
internal struct IDirect3DStateBlock9 { }
internal struct IDirect3DSurface9 { }
internal struct IDirect3DSwapChain9 { }
internal struct IDirect3DTexture9 { }
internal struct IDirect3DVertexBuffer9 { }
internal struct IDirect3DVertexDeclaration9 { }
internal struct IDirect3DVertexShader9 { }
internal struct IDirect3DVolumeTexture9 { }
internal struct _D3DCAPS9 { }
internal struct _D3DCLIPSTATUS9 { }
internal struct _D3DDEVICE_CREATION_PARAMETERS { }
internal struct _D3DDISPLAYMODE { }
internal struct _D3DGAMMARAMP { }
internal struct _D3DLIGHT9 { }
internal struct _D3DMATERIAL9 { }
internal struct _D3DMATRIX { }
internal struct _D3DPRESENT_PARAMETERS_ { }
internal struct _D3DRASTER_STATUS { }
internal struct _D3DRECT { }
internal struct _D3DRECTPATCH_INFO { }
internal struct _D3DTRIPATCH_INFO { }
internal struct _D3DVERTEXELEMENT9 { }
internal struct _D3DVIEWPORT9 { }
internal struct _D3DXIMAGE_INFO { }
internal struct _D3DXMACRO { }

internal enum _D3DBACKBUFFER_TYPE { }
internal enum _D3DFORMAT { }
internal enum _D3DMULTISAMPLE_TYPE { }
internal enum _D3DPOOL { }
internal enum _D3DPRIMITIVETYPE { }
internal enum _D3DQUERYTYPE { }
internal enum _D3DRENDERSTATETYPE { }
internal enum _D3DSAMPLERSTATETYPE { }
internal enum _D3DSTATEBLOCKTYPE { }
internal enum _D3DTEXTUREFILTERTYPE { }
internal enum _D3DTEXTURESTAGESTATETYPE { }
internal enum _D3DTRANSFORMSTATETYPE { }

internal enum _D3DXINCLUDE_TYPE
{
    D3DXINC_LOCAL = 0,
    D3DXINC_SYSTEM = 1
}

/// <summary>
/// State slot whose first 4 bytes hold the GCHandle of the module's load-context message.
/// </summary>
internal struct MessageHandleSlot { public int handle; }

/// <summary>
/// Slot whose first 4 bytes hold the GCHandle of a device proxy's ShaderConstantCallback.
/// </summary>
internal struct CallbackHandleSlot { public int handle; }

/// <summary>
/// Slot whose first 4 bytes hold the GCHandle of a native include's D3DXShaderInclude.
/// </summary>
internal struct IncludeHandleSlot { public int handle; }
