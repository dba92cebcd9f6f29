using System;
using System.Drawing;

namespace Vortex.Drawing.Utils
{
    /// <summary>
    /// Place for one image during packing; the region includes the border and the image sits
    /// centered inside it.
    /// </summary>
    class ImageFillLocation: IComparable<ImageFillLocation>
    {
        public ImageFillLocation( string entryName, Size imageSize, Size borderSize )
        {
            _entryName  = entryName;
            _region     = new Rectangle( 0, 0, imageSize.Width + borderSize.Width, imageSize.Height + borderSize.Height );
            // The border is split evenly between both sides; an odd border puts the extra pixel on
            // the right or bottom. For an image 30x20 with border 3x2, the region is 33x22 and the
            // image starts at 1,1.
            _imageRegion= new Rectangle( borderSize.Width/2, borderSize.Height/2, imageSize.Width, imageSize.Height );
        }

        /// <summary>
        /// Gets the name of the entry representing the image.
        /// </summary>
        public string Name          { get { return _entryName; } }
        
        /// <summary>
        /// Gets region which is being filled by the image (including the border).
        /// </summary>
        public Rectangle Region     { get { return _region; } }
        
        /// <summary>
        /// Gets the region of the image itself (excluding any border).
        /// </summary>
        public Rectangle ImageRegion{ get { return _imageRegion; } }


        /// <summary>
        /// Moves the filling location by the specified amount.
        /// </summary>
        /// <param name="offsetX">The offset along the X axis.</param>
        /// <param name="offsetY">The offset along the Y axis.</param>
        public void Offset( int offsetX, int offsetY )
        {
            // Both rectangles move together so the image stays at the same spot within its
            // bordered region.
            _region.Offset( offsetX, offsetY );
            _imageRegion.Offset( offsetX, offsetY );
        }

        /// <summary>
        /// Gets the X coordinate of the left side of the filling region.
        /// </summary>
        public int Left     { get { return _region.Left; } }
        
        /// <summary>
        /// Gets the Y coordinate of the top side of the filling region.
        /// </summary>
        public int Top      { get { return _region.Top; } }
        
        /// <summary>
        /// Gets the X coordinate of the right side of the filling region.
        /// </summary>
        public int Right    { get { return _region.Right; } }
        
        /// <summary>
        /// Gets the Y coordinate of the bottom side of the filling region.
        /// </summary>
        public int Bottom   { get { return _region.Bottom; } }
        
        /// <summary>
        /// Gets the width of the filling region.
        /// </summary>
        public int Width    { get { return _region.Width; } }
        
        /// <summary>
        /// Gets the height of the filling region.
        /// </summary>
        public int Height   { get { return _region.Height; } }


        /// <summary>
        /// Relational operator implementing comparisons biased towards taller images.
        /// </summary>
        /// <param name="other">The other image filling location.</param>
        /// <returns>
        /// A signed number indicating the relative values of this instance and value.
        /// </returns>
        public int CompareTo(ImageFillLocation other)
        {
            var rel = _region.Height.CompareTo( other._region.Height );
            if ( 0 != rel )
            {
                return rel;
            }
            return _region.Width.CompareTo( other._region.Width );
        }

        string      _entryName;
        Rectangle   _region, _imageRegion;

    }
}
