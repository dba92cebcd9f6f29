using System;
using System.Collections.Generic;
using Vortex.Debugging;
using Vortex.Interop;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
    /// <summary>
    /// Shader parameter collection class. Wraps Direct3D constant table.
    /// </summary>
    public sealed class ShaderParamCollection
    {
        private Shader						    _owningShader;
		private DrawingDevice				    _device;
        private Vortex.Interop.Direct3D.D3DXConstantTable _constTable;
        private Vortex.Interop.Direct3D.ShaderType         _shaderType;
        
        private Dictionary<string, ShaderParam> _params = new Dictionary<string, ShaderParam>();

        /// <summary>
        /// Local copies of the constants the table writes, in sizes of 16, 16 and 4.
        /// </summary>
        private ConstantCache       _floatConstCache = new ConstantCache( 16 );
        private ConstantCache       _intConstCache   = new ConstantCache( 16 );
        private ConstantCache       _boolConstCache  = new ConstantCache(  4 );

        /// <summary>
        /// Initializes shader parameter collection from const table.
        /// </summary>
        /// <param name="shader">Shader that is the owner of the new parameter collection.</param>
        /// <param name="constTable">Native Direct3D constant table</param>
        internal unsafe ShaderParamCollection( Shader shader, Vortex.Interop.Direct3D.D3DXConstantTable constTable )
		{
            _owningShader = shader;
            _constTable   = constTable;
            _device       = shader.Device;

            _shaderType   = shader is VertexShader ? Vortex.Interop.Direct3D.ShaderType.Vertex : Vortex.Interop.Direct3D.ShaderType.Pixel;

            // The handlers are set before SetDefaults so the default values also go into the
            // caches and, where allowed, to the device.
            _constTable.OnFloatConstantChange = OnFloatConstantChange;
            _constTable.OnIntConstantChange = OnIntConstantChange;
            _constTable.OnBoolConstantChange = OnBoolConstantChange;

            _constTable.SetDefaults();
		}

        /// <summary>
        /// Releases the native constant table; no parameter can be set or read after this.
        /// </summary>
        internal void FreeData()
        {
            _constTable.Dispose();
        }

        private unsafe void SetBytes( string paramName, void* data, int byteCount)
        {
            if ( string.IsNullOrEmpty( paramName ) )
            {
                throw new ArgumentException( @"paramName should be valid HLSL name existing for current shader", "paramName" );
            }

            ShaderParam param;            
            // A missing name throws here, so SetBytes never reaches the table with an empty
            // handle.
            FindShaderParam( paramName, out param );
                        
            // The table rejects data whose size or type does not fit the constant; that failure
            // becomes an ArgumentException about the value.
            if ( _constTable.SetConstantData( param.Handle, data, unchecked((uint)byteCount) ).IsFailed )
            {
                throw new ArgumentException( @"Parameter value type or size is wrong", "value" );
            }
        }

        private void FindShaderParam( string paramName, out ShaderParam param )
        {
            // Handles found by name are not put into _params, so every miss looks the name up in
            // the table again.
            if ( !_params.TryGetValue( paramName, out param ) )
            {
                var handle  = _constTable.FindConstantHandleByName( paramName );
                if ( handle == IntPtr.Zero )
                {
                    throw new ArgumentException( string.Format( @"Shared parameter '{0}' is not specified (or used) in shader code", paramName ) );
                }
                else
                {
                    param = new ShaderParam( handle );
                }
            }
        }

        private unsafe void OnFloatConstantChange( uint startRegister, float* pData, uint vector4fCount )
        {
            _floatConstCache.SetValue( startRegister, pData, vector4fCount );

            // The value is always cached, but goes to the device only when the renderer reports
            // the change for this shader, so a shader that is not bound does not overwrite device
            // registers.
            if ( _device.Renderer.ShaderParametersChanged( _owningShader ) )
            {
                _device.ApiRef.SetShaderConstantF( _shaderType, startRegister, pData, vector4fCount );
            }
        }

        private unsafe void OnIntConstantChange( uint startRegister, int* pData, uint vector4iCount )
        {
            _intConstCache.SetValue( startRegister, pData, vector4iCount );

            if ( _device.Renderer.ShaderParametersChanged( _owningShader ) )
            {
                _device.ApiRef.SetShaderConstantI( _shaderType, startRegister, pData, vector4iCount );
            }
        }

        private unsafe void OnBoolConstantChange( uint startRegister, int* pData, uint boolCount )
        {
            _boolConstCache.SetValue( startRegister, pData, boolCount );

            if ( _device.Renderer.ShaderParametersChanged( _owningShader ) )
            {
                _device.ApiRef.SetShaderConstantB( _shaderType, startRegister, pData, boolCount );
            }
        }

        /// <summary>
        /// Sends every cached constant to the device; the renderer calls this when it starts using
        /// the shader.
        /// </summary>
        internal unsafe void UploadConstants()
        {
            fixed ( byte* floats = _floatConstCache.Data, ints = _intConstCache.Data, bools = _boolConstCache.Data )
            {
                if ( !_floatConstCache.IsEmpty ) _device.ApiRef.SetShaderConstantF( _shaderType, 0, (float*)floats, _floatConstCache.RegisterCount );
                if ( !_intConstCache.IsEmpty ) _device.ApiRef.SetShaderConstantI( _shaderType, 0, (int*)ints, _intConstCache.RegisterCount );
                if ( !_boolConstCache.IsEmpty ) _device.ApiRef.SetShaderConstantB( _shaderType, 0, (int*)bools, _boolConstCache.RegisterCount );
            }
        }

        /// <summary>
        /// Sets all shader parameters to their default values.
        /// </summary>
        public void SetDefaults()
        {
            _constTable.SetDefaults();
        }


        /// <summary>
        /// Determines whether parameter collection contains parameter with specified name.
        /// </summary>
        /// <param name="paramName">The name of the parameter.</param>
        /// <returns>
        /// 	<c>true</c> if collection contains parameter with specified name; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains( string paramName )
        {
            // Unlike Set, this returns false for a missing name instead of throwing.
            ShaderParam param;
            if ( !_params.TryGetValue( paramName, out param ) )
            {
                var handle  = _constTable.FindConstantHandleByName( paramName );
                return handle != IntPtr.Zero;
            }
            return true;
        }

        /// <summary>
        /// Sets parameter value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        /// <exception cref="ArgumentException">If specified parameter does not exist in shader code or value type or size is not matching.</exception>
        public unsafe void Set( string paramName, float value )
        {
            SetBytes( paramName, &value, sizeof( float ) );
        }
        
        /// <summary>
        /// Sets parameter value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        /// <exception cref="ArgumentException">If specified parameter does not exist in shader code or value type or size is not matching.</exception>
        public unsafe void Set( string paramName, Vector2 value )
        {
            SetBytes( paramName, &value, sizeof( Vector2 ) );
        }
        
        /// <summary>
        /// Sets parameter value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        /// <exception cref="ArgumentException">If specified parameter does not exist in shader code or value type or size is not matching.</exception>
        public unsafe void Set( string paramName, Vector3 value )
        {
            SetBytes( paramName, &value, sizeof( Vector3 ) );
        }
        
        /// <summary>
        /// Sets parameter value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        /// <exception cref="ArgumentException">If specified parameter does not exist in shader code or value type or size is not matching.</exception>
        public unsafe void Set( string paramName, Vector4 value )
        {
            SetBytes( paramName, &value, sizeof( Vector4 ) );
        }

        /// <summary>
        /// Sets parameter value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        /// <exception cref="ArgumentException">If specified parameter does not exist in shader code or value type or size is not matching.</exception>
        public unsafe void Set( string paramName, Transform2D value )
        {
            SetBytes( paramName, &value, sizeof( Transform2D ) );
        }

        /// <summary>
        /// Sets parameter value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        /// <exception cref="ArgumentException">If specified parameter does not exist in shader code or value type or size is not matching.</exception>
        public unsafe void Set( string paramName, Matrix value )
        {
            SetBytes( paramName, &value, sizeof( Matrix ) );
        }

        /// <summary>
        /// Sets parameter value.
        /// </summary>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        /// <exception cref="ArgumentException">If specified parameter does not exist in shader code or value type or size is not matching.</exception>
        public unsafe void Set( string paramName, Rect value )
        {
            SetBytes( paramName, &value, sizeof( Rect ) );
        }
    }
}
