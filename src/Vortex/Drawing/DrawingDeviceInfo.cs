/*
 * Holds a drawing device's reported properties in a form that outside code can only read: the
 * constructor and every setter are internal, so only code in this assembly can create an instance
 * and fill it in. Each property simply returns or stores its own backing field.
 */
namespace Vortex.Drawing
{
    public class DrawingDeviceInfo
    {
        /// <summary>
        /// Until a setter runs, each field keeps its language default: null for strings, false for
        /// flags and zero for the integer limits.
        /// </summary>
        private string _adapterName;
        private string _driverName;
        private bool _pureDeviceSupported;
        private int _maximumTextureWidth;
        private int _maximumTextureHeight;
        private int _maximumTextureRepeat;
        private int _maximumTextureAspectRatio;
        private int _maximumDrawPrimitiveCount;
        private TextureSizeOptions _textureSizeOptions;
        private bool _squareTexturesOnly;

        /// <summary>
        /// The constructor sets nothing, so the assembly must assign each property after
        /// construction.
        /// </summary>
        internal DrawingDeviceInfo()
        {
        }

        public string AdapterName
        {
            get { return _adapterName; }
            internal set { _adapterName = value; }
        }

        public string DriverName
        {
            get { return _driverName; }
            internal set { _driverName = value; }
        }

        public bool PureDeviceSupported
        {
            get { return _pureDeviceSupported; }
            internal set { _pureDeviceSupported = value; }
        }

        public int MaxTextureWidth
        {
            get { return _maximumTextureWidth; }
            internal set { _maximumTextureWidth = value; }
        }

        public int MaxTextureHeight
        {
            get { return _maximumTextureHeight; }
            internal set { _maximumTextureHeight = value; }
        }

        public int MaxTextureRepeat
        {
            get { return _maximumTextureRepeat; }
            internal set { _maximumTextureRepeat = value; }
        }

        public int MaxTextureAspectRatio
        {
            get { return _maximumTextureAspectRatio; }
            internal set { _maximumTextureAspectRatio = value; }
        }

        public int MaxDrawPrimitiveCount
        {
            get { return _maximumDrawPrimitiveCount; }
            internal set { _maximumDrawPrimitiveCount = value; }
        }

        /// <summary>
        /// Nothing here checks this value against SquareTexturesOnly or the maximum sizes, so each
        /// property is set independently.
        /// </summary>
        public TextureSizeOptions TextureSizeOptions
        {
            get { return _textureSizeOptions; }
            internal set { _textureSizeOptions = value; }
        }

        public bool SquareTexturesOnly
        {
            get { return _squareTexturesOnly; }
            internal set { _squareTexturesOnly = value; }
        }
    }
}
