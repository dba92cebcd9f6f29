/*
 * Relays shader-constant writes from a device proxy to the change handlers of one constant table.
 * Each of the six public setters drops the vertex-or-pixel distinction and passes its register
 * range to a float, int or bool helper. That helper calls the table's matching handler only when
 * one is attached. The callback keeps no state beyond the table, whose handler fields are read on
 * every call, so handlers attached after construction still receive later writes.
 */
namespace Vortex.Interop.Direct3D
{
    /// <summary>
    /// Receives the shader constants that a constant table sets through its device proxy, and
    /// hands them to the table's change handlers.
    /// </summary>
    internal sealed class ShaderConstantCallback
    {
        private readonly D3DXConstantTable _table;

        public ShaderConstantCallback(D3DXConstantTable table)
        {
            _table = table;
        }

        /// <summary>
        /// Vertex and pixel writes reach the same handler, so a handler learns the start register
        /// and count but not which stage was written.
        /// </summary>
        public unsafe void SetVertexShaderConstantF(uint startRegister, float* data, uint vector4fCount)
        {
            SetConstantF(startRegister, data, vector4fCount);
        }

        public unsafe void SetVertexShaderConstantI(uint startRegister, int* data, uint vector4iCount)
        {
            SetConstantI(startRegister, data, vector4iCount);
        }

        public unsafe void SetVertexShaderConstantB(uint startRegister, int* data, uint boolCount)
        {
            SetConstantB(startRegister, data, boolCount);
        }

        public unsafe void SetPixelShaderConstantF(uint startRegister, float* data, uint vector4fCount)
        {
            SetConstantF(startRegister, data, vector4fCount);
        }

        public unsafe void SetPixelShaderConstantI(uint startRegister, int* data, uint vector4iCount)
        {
            SetConstantI(startRegister, data, vector4iCount);
        }

        public unsafe void SetPixelShaderConstantB(uint startRegister, int* data, uint boolCount)
        {
            SetConstantB(startRegister, data, boolCount);
        }

        private unsafe void SetConstantF(uint startRegister, float* data, uint count)
        {
            // A null handler means the write is dropped without any error.
            if (null != _table.OnFloatConstantChange) _table.OnFloatConstantChange(startRegister, data, count);
        }

        private unsafe void SetConstantI(uint startRegister, int* data, uint count)
        {
            if (null != _table.OnIntConstantChange) _table.OnIntConstantChange(startRegister, data, count);
        }

        private unsafe void SetConstantB(uint startRegister, int* data, uint count)
        {
            if (null != _table.OnBoolConstantChange) _table.OnBoolConstantChange(startRegister, data, count);
        }
    }
}
