namespace Vortex.Drawing
{
    /// <summary>
    /// Utility class for grouping constany buffer registers data within one place.
    /// </summary>
    internal class ConstantCache
    {
        private uint _registerSize;
        private byte[] _data = new byte[0];

        /// <summary>
        /// Creates new instance of ConstantCache class.
        /// </summary>
        /// <param name="registerSize">Size of single constant buffer register. Computing of offsets depends on this value.</param>
        public ConstantCache(uint registerSize)
        {
            _registerSize = registerSize;
        }

        /// <summary>
        /// Places given values to cache
        /// </summary>
        /// <param name="startRegister">Start register index.</param>
        /// <param name="pValue">Pointer to values.</param>
        /// <param name="registerCount">Count of registersto copy.</param>
        public unsafe void SetValue(uint startRegister, void* pValue, uint registerCount)
        {
            // The buffer grows to cover the last register written. For example, with a register
            // size of 16, start 2 and count 3, it needs 80 bytes.
            EnsureSize((startRegister + registerCount) * _registerSize);

            byte* pSource = (byte*)pValue;
            // The byte offset is the start register times the register size, for example 2 × 16 =
            // 32.
            uint destinationIndex = startRegister * _registerSize;

            for (uint sourceIndex = 0, sourceLength = registerCount * _registerSize; sourceIndex < sourceLength; sourceIndex++)
            {
                _data[destinationIndex + sourceIndex] = pSource[sourceIndex];
            }
        }

        private void EnsureSize(uint size)
        {
            if (((uint)_data.Length) < size)
            {
                byte[] newData = new byte[size];

                if (_data.Length > 0)
                {
                    // Existing bytes are kept, and new space is zero-filled.
                    System.Array.Copy(_data, newData, _data.Length);
                }

                _data = newData;
            }
        }

        public uint RegisterCount
        {
            // This counts every register the buffer covers, including gaps that were never written
            // and read as zero.
            get { return (uint)_data.Length / _registerSize; }
        }

        public byte[] Data
        {
            get { return _data; }
        }

        public bool IsEmpty
        {
            get { return _data.Length == 0; }
        }
    }
}
