using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
    /// <summary>
    /// Encapsulates Vertex Shader API
    /// </summary>
    public class VertexShader : Shader
    {
		/// <summary>
		/// Always null here, no default shader instance is built.
		/// </summary>
		public static readonly VertexShader Default = null;
		public static string DefaultEntryPoint
		{
			get
			{
				return "vs_main";
			}
		}
		
		public static VertexShaderProfile DefaultProfile
		{
			get
			{
				return VertexShaderProfile.Vs_2_0;
			}
		}
		
        private Direct3DVertexShader9 _shader;

        /// <summary>
        /// Compiles vertex shader from specified file using given profile and its entry point
        /// </summary>
        /// <param name="fileName">A path to shader source file</param>
        /// <param name="profile">Profile to compile vertex shader with</param>
        /// <param name="entryPoint">An entry point in source file</param>
        public VertexShader( string fileName, VertexShaderProfile profile, string entryPoint )
        {
        	// Compiled against the device in Device, so a DrawingDevice must exist first.
        	var shaderBlob = CompileFromFile( fileName, MakeProfileString( profile ), entryPoint );

            var result = Device.ApiRef.CreateVertexShader( shaderBlob.GetBufferPointer(), ref _shader );
            
			// The compiled blob is freed before the result is checked; only its bytes were needed
			// to create the shader.
			shaderBlob.Dispose();

            Vortex.Debugging.Watcher.AssertCritical( result,
                                                     "Create vertex shader from file: '{0}', profile: {1}, entryPoint: {2}",
                                                     fileName, profile, entryPoint );
        }
		/// <summary>
		/// Compiles vertex shder from specified file using given profile and default entry point
		/// </summary>
		/// <param name="fileName">A path to shader source file</param>
		/// <param name="profile">Profile to compile vertex shader with</param>
        public VertexShader( string fileName, VertexShaderProfile profile )
			: this( fileName, profile, DefaultEntryPoint )
        {
        }
		
		/// <summary>
		/// Compiles vertex shader from specified file using default profile and given entry point
		/// </summary>
		/// <param name="fileName">A path to shader source file</param>
		/// <param name="entryPoint">Entry point in the source file</param>
        public VertexShader( string fileName, string entryPoint )
			: this( fileName, DefaultProfile, entryPoint )
        {
        }

		/// <summary>
		/// Compiles vertex shader from specified file using default profile and entry point
		/// </summary>
		/// <param name="fileName">A path to shader source file</param>
        public VertexShader( string fileName )
			: this( fileName, VertexShader.DefaultProfile, DefaultEntryPoint )
        {
        }

        internal Direct3DVertexShader9 Handle
        {
            get
            {
                return _shader;
            }
        }

        static string MakeProfileString( VertexShaderProfile profile )
        {
            var intProfile = (int)profile;
            // The profile value packs major in the high 16 bits and minor in the low 16:
            // 0x00020000 gives "vs_2_0".
            return string.Format( "vs_{0}_{1}", ( intProfile >> 16 ), intProfile & 0xFFFF );
        }

        /// <summary>
        /// Releases the Direct3D shader before base cleanup runs.
        /// </summary>
        protected override void FreeData()
        {
            _shader.Dispose();
            base.FreeData();
        }
    }
}
