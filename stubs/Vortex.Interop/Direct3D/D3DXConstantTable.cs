// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Vortex.Interop.Direct3D
{
    public unsafe delegate void FloatConstantChangeHandler(uint startRegister, float* data, uint vector4fCount);
    public unsafe delegate void IntConstantChangeHandler(uint startRegister, int* data, uint vector4iCount);
    public unsafe delegate void BoolConstantChangeHandler(uint startRegister, int* data, uint boolCount);

    /// <summary>
    /// The constants a compiled shader declares, with their registers. Setting one goes to the
    /// shader's device the way D3DX sets it: through a device proxy (Module1's
    /// ProxySet*ShaderConstant* functions), whose <see cref="ShaderConstantCallback"/> hands the
    /// registers to the change handlers.
    /// </summary>
    public sealed class D3DXConstantTable : IDisposable
    {
        private enum RegisterSet
        {
            Bool,
            Int,
            Float,
            Sampler
        }

        private sealed class Constant
        {
            public string Name;
            public RegisterSet Set;
            public uint Register;
            public uint RegisterCount;
            public float[] DefaultValue;
        }

        // A declaration at file scope: modifiers, type, name, array size, register and initializer.
        private static readonly Regex DeclarationPattern = new Regex(
            @"^\s*((?:uniform|const|extern|row_major|column_major)\s+)*(?<type>(?:float|half|int|bool)(?<rows>[1-4])?(?:x(?<cols>[1-4]))?|sampler(?:1D|2D|3D|CUBE)?)\s+(?<name>[A-Za-z_]\w*)\s*(?:\[\s*(?<count>\d+)\s*\])?\s*(?::\s*register\s*\(\s*(?<reg>[bcis])(?<index>\d+)\s*\))?\s*(?:=\s*(?<init>[^;]*))?;",
            RegexOptions.Multiline);

        public FloatConstantChangeHandler OnFloatConstantChange;
        public IntConstantChangeHandler OnIntConstantChange;
        public BoolConstantChangeHandler OnBoolConstantChange;

        private readonly List<Constant> _constants = new List<Constant>();
        private readonly ShaderType _shaderType;
        private IntPtr _proxy;

        /// <summary>
        /// Takes the constants from the shader's source text, and hands out registers not bound by
        /// a register(...) clause in declaration order within each register set; D3DX instead reads
        /// the constant table of the compiled shader.
        /// </summary>
        internal unsafe D3DXConstantTable(string shaderText, ShaderType shaderType)
        {
            _shaderType = shaderType;
            ReadConstants(shaderText);
            _proxy = Marshal.AllocHGlobal(sizeof(D3DDeviceProxy));
            Module1.AssignCallbackHandle((CallbackHandleSlot*)((nint)_proxy + 4), new ShaderConstantCallback(this));
        }

        private void ReadConstants(string text)
        {
            string fileScope = Regex.Replace(Regex.Replace(text, @"//[^\n]*|/\*.*?\*/", " ", RegexOptions.Singleline), @"(?<!=\s*)\{(?>[^{}]+|\{(?<d>)|\}(?<-d>))*(?(d)(?!))\}", ";");
            uint[] nextRegister = new uint[4];
            foreach (Match match in DeclarationPattern.Matches(fileScope))
            {
                string type = match.Groups["type"].Value;
                RegisterSet set = type.StartsWith("sampler") ? RegisterSet.Sampler
                    : type.StartsWith("bool") ? RegisterSet.Bool
                    : type.StartsWith("int") ? RegisterSet.Int
                    : RegisterSet.Float;
                // A matrix gets one register per row whatever its row_major or column_major
                // modifier, so float4x3 takes 4, whereas D3DX gives a column_major float4x3, the
                // HLSL default, 3.
                uint rows = match.Groups["cols"].Success ? uint.Parse(match.Groups["rows"].Value) : 1;
                uint count = match.Groups["count"].Success ? uint.Parse(match.Groups["count"].Value) : 1;
                var constant = new Constant
                {
                    Name = match.Groups["name"].Value,
                    Set = set,
                    RegisterCount = rows * count,
                    Register = match.Groups["reg"].Success ? uint.Parse(match.Groups["index"].Value) : nextRegister[(int)set]
                };
                nextRegister[(int)set] = Math.Max(nextRegister[(int)set], constant.Register + constant.RegisterCount);
                if (match.Groups["init"].Success)
                {
                    var values = new List<float>();
                    foreach (Match number in Regex.Matches(match.Groups["init"].Value, @"-?(\d+\.?\d*|\.\d+)(e-?\d+)?|true|false"))
                    {
                        values.Add(number.Value == "true" ? 1f : number.Value == "false" ? 0f : float.Parse(number.Value, CultureInfo.InvariantCulture));
                    }
                    constant.DefaultValue = values.ToArray();
                }
                _constants.Add(constant);
            }
        }

        /// <summary>
        /// Returns the handle of a constant, or zero when the shader declares no constant of that name.
        /// </summary>
        public IntPtr FindConstantHandleByName(string name)
        {
            int index = _constants.FindIndex(constant => constant.Name == name);
            return new IntPtr(index + 1);
        }

        /// <summary>
        /// Sets a constant's registers from raw data; fails when the data does not fit the constant.
        /// </summary>
        public unsafe HResult SetConstantData(IntPtr handle, void* data, uint bytes)
        {
            int index = handle.ToInt32() - 1;
            if (index < 0 || index >= _constants.Count) return HResult.InvalidCall;
            Constant constant = _constants[index];

            uint registerSize = constant.Set == RegisterSet.Bool ? 4u : 16u;
            if (constant.Set == RegisterSet.Sampler || 0 == bytes || bytes % 4 != 0 || bytes > constant.RegisterCount * registerSize)
            {
                return HResult.InvalidCall;
            }
            uint count = (bytes + registerSize - 1) / registerSize;
            int[] registers = new int[count * registerSize / 4];
            Marshal.Copy(new IntPtr(data), registers, 0, (int)bytes / 4);
            D3DDeviceProxy* proxy = (D3DDeviceProxy*)_proxy;
            fixed (int* values = registers)
            {
                bool vertex = _shaderType == ShaderType.Vertex;
                switch (constant.Set)
                {
                    case RegisterSet.Float:
                        if (vertex) Module1.ProxySetVertexShaderConstantF(proxy, constant.Register, (float*)values, count);
                        else Module1.ProxySetPixelShaderConstantF(proxy, constant.Register, (float*)values, count);
                        break;
                    case RegisterSet.Int:
                        if (vertex) Module1.ProxySetVertexShaderConstantI(proxy, constant.Register, values, count);
                        else Module1.ProxySetPixelShaderConstantI(proxy, constant.Register, values, count);
                        break;
                    default:
                        if (vertex) Module1.ProxySetVertexShaderConstantB(proxy, constant.Register, values, count);
                        else Module1.ProxySetPixelShaderConstantB(proxy, constant.Register, values, count);
                        break;
                }
            }
            return HResult.Ok;
        }

        /// <summary>
        /// Sets every constant that the shader declares with an initial value to that value.
        /// </summary>
        public unsafe void SetDefaults()
        {
            for (int index = 0; index < _constants.Count; index++)
            {
                Constant constant = _constants[index];
                if (null == constant.DefaultValue || 0 == constant.DefaultValue.Length) continue;

                int[] values = new int[constant.DefaultValue.Length];
                for (int n = 0; n < values.Length; n++)
                {
                    float value = constant.DefaultValue[n];
                    values[n] = constant.Set == RegisterSet.Float ? *(int*)&value : (int)value;
                }
                fixed (int* data = values)
                {
                    SetConstantData(new IntPtr(index + 1), data, (uint)(values.Length * 4));
                }
            }
        }

        public unsafe void Dispose()
        {
            if (IntPtr.Zero != _proxy)
            {
                Module1.DeleteDeviceProxy((D3DDeviceProxy*)_proxy, 0);
                Marshal.FreeHGlobal(_proxy);
                _proxy = IntPtr.Zero;
            }
        }
    }
}
