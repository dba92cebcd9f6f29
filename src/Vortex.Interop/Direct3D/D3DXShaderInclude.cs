using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// Kind of a shader include: <c>#include "file"</c> is local, <c>#include &lt;file&gt;</c> is a
    /// system include.
    /// </summary>
    public enum ShaderIncludeType
    {
        Local = 0,
        System = 1
    }

    /// <summary>
    /// Supplies the text of the files that a shader includes while D3DX compiles it. D3DX asks
    /// through Module1's OpenShaderInclude and CloseShaderInclude, which reach
    /// <see cref="OpenInclude"/> and <see cref="CloseInclude"/>.
    /// </summary>
    public abstract class D3DXShaderInclude
    {
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Returns the text of an included file.
        /// </summary>
        /// <param name="includeType">Whether the include is local or a system one.</param>
        /// <param name="fileName">File name as the shader writes it.</param>
        public abstract string GetFileContent(ShaderIncludeType includeType, string fileName);

        /// <summary>
        /// Opens an include for D3DX: hands it the file's text in native memory.
        /// </summary>
        internal unsafe int OpenInclude(_D3DXINCLUDE_TYPE includeType, sbyte* fileName, void* parentData, void** data, uint* bytes)
        {
            try
            {
                string content = GetFileContent((ShaderIncludeType)includeType, new string(fileName));
                byte[] text = Encoding.UTF8.GetBytes(content);
                IntPtr memory = Marshal.AllocHGlobal(Math.Max(1, text.Length));
                Marshal.Copy(text, 0, memory, text.Length);
                *data = memory.ToPointer();
                *bytes = (uint)text.Length;
                return S_OK;
            }
            catch (Exception)
            {
                // D3DX reports a failed include as a compile error.
                return E_FAIL;
            }
        }

        /// <summary>
        /// Releases the text that <see cref="OpenInclude"/> handed out.
        /// </summary>
        internal unsafe int CloseInclude(void* data)
        {
            Marshal.FreeHGlobal(new IntPtr(data));
            return S_OK;
        }
    }
}
