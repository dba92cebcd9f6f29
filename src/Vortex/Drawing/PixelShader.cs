using System;
using Vortex.Debugging;
using Vortex.Interop;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Pixel shader
	/// </summary>
	public class PixelShader : Shader
	{
		/// <summary>
		/// Common pixel shader
		/// </summary>
		public static readonly PixelShader Default = null;

		/// <summary>
		/// Default pixel shader entry point
		/// </summary>
		public static String DefaultEntryPoint
		{
			get { return "ps_main"; }
		}

		/// <summary>
		/// Default pixel shader profile
		/// </summary>
		public static PixelShaderProfile DefaultProfile
		{
			get { return PixelShaderProfile.Ps_2_0; }
		}

		/// <summary>
		/// Creates pixel shader from file
		/// </summary>
		/// <param name="fileName">Name of the file that holds HLSL shader code</param>
		/// <param name="profile">Shader target profile (i.e. version)</param>
		/// <param name="entryPoint">Name of the entry point function</param>
		/// <remarks>
		/// HLSL shader code file inside the application package must be marked as "Content" and "Copy always".
		/// </remarks>
		public PixelShader(String fileName, PixelShaderProfile profile, String entryPoint)
		{
			// Profile values pack the major version in the high 16 bits and the minor version in
			// the low 16 bits.
			D3DXBuffer code = CompileFromFile(fileName, MakeProfileString(profile), entryPoint);
			HResult hr = Device.ApiRef.CreatePixelShader(
				code.GetBufferPointer(),
				out _shader);
			// The compiled code buffer is freed before the result is checked, so it is released on
			// failure as well.
			code.Dispose();
			// A failed shader creation is reported through the critical assertion with the file,
			// profile and entry point.
			Watcher.AssertCritical(hr, "Create pixel shader from file: '{0}', profile: {1}, entryPoint: {2}",
				fileName,
				profile,
				entryPoint);
		}

		/// <summary>
		/// Creates pixel shader from file
		/// </summary>
		/// <param name="fileName">Name of the file that holds HLSL shader code</param>
		/// <param name="profile">Shader target profile (i.e. version)</param>
		/// <remarks>
		/// HLSL shader code file inside the application package must be marked as "Content" and "Copy always".
		/// </remarks>
		public PixelShader(String fileName, PixelShaderProfile profile) : this(fileName, profile, DefaultEntryPoint)
		{}

		/// <summary>
		/// Creates pixel shader from file
		/// </summary>
		/// <param name="fileName">Name of the file that holds HLSL shader code</param>
		/// <param name="entryPoint">Name of the entry point function</param>
		/// <remarks>
		/// HLSL shader code file inside the application package must be marked as "Content" and "Copy always".
		/// </remarks>
		public PixelShader(String fileName, String entryPoint) : this(fileName, DefaultProfile, entryPoint)
		{}

		/// <summary>
		/// Creates pixel shader from file
		/// </summary>
		/// <param name="fileName">Name of the file that holds HLSL shader code</param>
		/// <remarks>
		/// HLSL shader code file inside the application package must be marked as "Content" and "Copy always".
		/// </remarks>
		public PixelShader(String fileName) : this(fileName, DefaultProfile, DefaultEntryPoint)
		{}

		/// <summary>
		/// API reference to Direct3D pixel shader
		/// </summary>
		internal Direct3DPixelShader9 Handle
		{
			get { return _shader; }
		}

		/// <summary>
		/// Converts profile into reference method name of the device
		/// </summary>
		/// <param name="profile">Profile to convert</param>
		/// <returns>Profile string according to the specified version number</returns>
		private static String MakeProfileString(PixelShaderProfile profile)
		{
			int vers = (int)profile;
			// E.g. a value of 0x20000 gives major 2 and minor 0, which is "ps_2_0".
			return String.Format("ps_{0}_{1}", vers >> 16, vers & 0xffff);
		}

		/// <summary>
		/// Frees resources allocated for resource object
		/// </summary>
		/// <remarks>
		/// Must be overriden in all derived classes to release resources rooted in those classes.
		/// Overriding method in derived class MUST always call base class implementation of the method
		/// to free resources in proper order.
		/// </remarks>
		protected override void FreeData()
		{
			// The shader is released before the base class frees its own data.
			_shader.Dispose();
			base.FreeData();
		}

		/// <summary>
		/// Direct3D pixel shader
		/// </summary>
		private Direct3DPixelShader9 _shader;
	}
}
