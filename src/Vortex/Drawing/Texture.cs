using System;
using Vortex.Interop;
using Vortex.Interop.Direct3D;
using System.Drawing;

namespace Vortex.Drawing
{
    public class Texture: BaseTexture
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Texture"/> class.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <exception cref="ArgumentException">Thrown if <paramref name="bitmap"/> has pixel format not supported for texture initialization.</exception>
        public Texture( Bitmap bitmap )
        {
            if ( null == bitmap ) throw new ArgumentNullException( "bitmap" );

            // Throws on pixel formats that have no matching texture format, before any device
            // texture is made.
            var format = ImageHelper.FindMatchingTextureFormat( bitmap.PixelFormat );
            if ( format == PixelFormat.Unknown )
            {
                throw new ArgumentException( string.Format( @"Specified bitmap with format '{0}' can't be used for intializing texture", bitmap.PixelFormat ) );
            }
            
            InitializeBySizeAndFormat( bitmap.Width, bitmap.Height, format );

            // The surface is filled only after the texture exists with the bitmap's own size and
            // format.
            Surface.SetBitmapData( bitmap );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Texture"/> class.
        /// </summary>
        /// <param name="fileName">The image file name.</param>
        public Texture( string fileName ) 
            : this( fileName, PixelFormat.DefaultAlpha )
        {
        }

        /// <summary>
        /// The file is read through the resource file system, so names are resolved the same way as
        /// other engine resources.
        /// </summary>
        public Texture( string fileName, PixelFormat format )
        {
            var fileInfo = new Vortex.IO.ResourceFileInfo( fileName );
            var fileBytes = fileInfo.GetContent();

            Direct3DTexture9  _tex;

            // Keeps the image's own size, not rounded up to a power of two, with one mip level, in
            // the managed pool so it survives device reset.
            HResult result = D3DX.CreateTextureFromFileInMemoryEx
                (
                    Device.ApiRef,
                    fileBytes,
                    D3DX.Default_NonPow2,
                    D3DX.Default_NonPow2,
                    1,
                    0,
                    format,
                    D3DPool.Managed,
                    D3DXImageFilter.Automatic,
                    D3DXImageFilter.Automatic,
                    0,
                    out _tex
                );

            // On failure this reports the file name; Initialize is reached only when creation
            // succeeded.
            Debugging.Watcher.AssertCritical( result, "Create texture from file '{0}'", fileName );

            Initialize( _tex );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Texture"/> class.
        /// </summary>
        /// <param name="width">The width of the new texture.</param>
        /// <param name="height">The height of the new texture.</param>
        /// <param name="format">The texture format.</param>
        public Texture( int width, int height, PixelFormat format )
        {       
            InitializeBySizeAndFormat( width, height, format );
        }

        private void InitializeBySizeAndFormat( int width, int height, PixelFormat format )
        {
            // The size is checked before the unchecked cast, which would turn a negative size into
            // a huge unsigned value.
            ValidateSize( width, height );

            Direct3DTexture9  _tex;
            Debugging.Watcher.AssertCritical
            (
                Device.ApiRef.CreateTexture( unchecked((uint)width), unchecked((uint)height), 1, 0, format, D3DPool.Managed, out _tex ),
                @"Create texture from parameters: {0}x{1}:{2}'", width, height, format
            );

            Initialize( _tex );
        }

        /// <summary>
        /// Gets texture surface, which may be used for Direct3D device rendering operations.
        /// </summary>
        public Surface Surface  { get { return _surface; } }
    }

}
