using System.Runtime.InteropServices;
using Vortex.Debugging;
using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.IO;

namespace Vortex.Drawing
{
	/// <summary>
	/// Base of the vertex and pixel shaders: compiles HLSL code and keeps the shader's parameters.
	/// </summary>
	public abstract class Shader : Resource
	{
		private ShaderParamCollection _params;

		/// <summary>
		/// Gets the parameters (constants) of this shader.
		/// </summary>
		public ShaderParamCollection Params
		{
			get { return _params; }
		}

		/// <summary>
		/// Compiles shader code from a file; its includes are read through <see cref="ShaderIncludeProcessor"/>.
		/// </summary>
		/// <param name="fileName">Name of the file with the HLSL code.</param>
		/// <param name="profileString">Target profile, such as "ps_2_0".</param>
		/// <param name="entryPoint">Name of the entry point function.</param>
		/// <returns>The compiled code, which the caller disposes.</returns>
		protected D3DXBuffer CompileFromFile(string fileName, string profileString, string entryPoint)
		{
			string source = new ResourceFileInfo(fileName).GetContentAsText();
			D3DXBuffer code, errors;
			D3DXConstantTable constantTable;
			HResult hr = D3DX.CompileShader(source, entryPoint, profileString, new ShaderIncludeProcessor(),
				out code, out errors, out constantTable);
			string message = null == errors ? string.Empty : Marshal.PtrToStringAnsi(errors.GetBufferPointer());
			if (null != errors) errors.Dispose();
			Watcher.AssertCritical(hr, "Compile shader '{0}' ({1}, {2}): {3}", fileName, profileString, entryPoint, message);

			_params = new ShaderParamCollection(this, constantTable);
			return code;
		}

		protected override void FreeData()
		{
			if (null != _params) _params.FreeData();
		}
	}
}
