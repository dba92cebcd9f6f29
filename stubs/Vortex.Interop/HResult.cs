// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).

namespace Vortex.Interop
{
    /// <summary>
    /// A COM result code: negative values are failures.
    /// </summary>
    public struct HResult
    {
        public static readonly HResult Ok = new HResult(0);
        public static readonly HResult Fail = new HResult(unchecked((int)0x80004005));
        public static readonly HResult InvalidCall = new HResult(unchecked((int)0x8876086C));
        public static readonly HResult D3DError_DeviceNotReset = new HResult(unchecked((int)0x88760869));

        private readonly int _code;

        public HResult(int code)
        {
            _code = code;
        }

        public bool IsSuccess
        {
            get { return _code >= 0; }
        }

        public bool IsFailed
        {
            get { return _code < 0; }
        }

        public static bool operator ==(HResult a, HResult b)
        {
            return a._code == b._code;
        }

        public static bool operator !=(HResult a, HResult b)
        {
            return a._code != b._code;
        }

        public override bool Equals(object obj)
        {
            return obj is HResult && ((HResult)obj)._code == _code;
        }

        public override int GetHashCode()
        {
            return _code;
        }

        public override string ToString()
        {
            return string.Format("0x{0:X8}", _code);
        }
    }
}
