using Vortex.Drawing;

namespace Vortex.SceneGraph
{
    /// <summary>
    /// Representation of single sprite object on surface.
    /// </summary>
    public class SpriteElement : ContentElement
    {
        private ISpriteSource _source;

        /// <summary>
        /// Gets or sets object that generates sprite instances. You can use <see cref="Sprite"/> class instances.
        /// </summary>
        public ISpriteSource Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Gets sprite bounds in element local space.
        /// </summary>
        public override Rect ElementBounds
        {
            get 
            { 
                // Bounds are rebuilt from the source on every read, so they follow the sprite's
                // current size. Without a source the element reports empty bounds.
                ISpriteSource source = Source;

                if (null != source)
                {
                    Sprite sprite = source.ToSprite();
                    return Rect.FromPoint(Vector2.Zero, sprite.Size);
                }
                else
                {
                    return Rect.Empty;
                }

            }
        }

        protected override void Draw(Canvas2D canvas)
        {
            if (null != _source)
            {
                // Nothing is drawn when there is no source.
                Sprite sprite = _source.ToSprite();

                // The element's Blending applies only to this sprite draw and is restored when the
                // using block ends.
                using (canvas <= Blending)
                {
                    canvas.DrawSprite(Vector2.Zero, sprite, ContentColor);
                }
            }
        }
    }
}
