/*
 * Draws an element's style-driven visuals onto a Canvas2D: background and foreground sprites and
 * laid-out text, each read from an ElementStyle by style keys. Each method works out a color,
 * scales its alpha by the matching opacity, and draws inside a using block over the canvas
 * combined with the style's blending. Before drawing, it shrinks the target region by the padding
 * and then shifts it by the offset. The three methods share no state and can be called in any
 * order.
 */
using Vortex.Drawing;
using Vortex.SceneGraph.CSS;

namespace Vortex.SceneGraph
{
    /// <summary>
    /// Provides methods for drawing element styles concepts (background, text, formatting)
    /// </summary>
    public static class StyleDrawer
    {
        /// <summary>
        /// Draws background specied in the style onto the specified canvas and target area
        /// </summary>
        public static void DrawBackground( Canvas2D canvas, ElementStyle style, Rect region)
        {
            var background = style.Get<Sprite>( Styles.Background );
            // With no background sprite nothing is drawn, and color, blending and padding are
            // never read.
            if ( null != background )
            {
                var color     = style.Get<ColorU>( Styles.BackgroundColor );
                var alpha     = style.Get<float>( Styles.BackgroundOpacity );
                // An opacity below 1 scales the color's alpha, so 0.5 halves it. An opacity of 1
                // or more leaves the color unchanged.
                if ( alpha < 1f )
                {
                    color = color.MultiplyAlpha( alpha );
                }

                using ( canvas <= style.Get<Blending>( Styles.BackgroundBlending ) )
                {
                    var frameSize = style.Get<Vector2>( Styles.BackgroundFrameSize );
                    var padding   = style.Get<Rect>( Styles.BackgroundPadding );

                    // The padding is removed before the offset moves the result, so the offset
                    // changes only the position and not the size.
                    region = region.Deflate( padding ) + style.Get<Vector2>( Styles.BackgroundOffset );

                    // An empty frame size stretches the whole sprite over the region. Otherwise
                    // DrawFrame draws it using frameSize as the edge size.
                    if ( frameSize.IsEmpty )
                    {
                        canvas.DrawSprite( region, background, color );
                    }
                    else
                    {
                        // Frame edges are capped at half the region so that opposite edges cannot
                        // overlap. For example, a width of 30 with frame X of 20 gives 40 >= 30,
                        // so X becomes 15.
                        if ( frameSize.X * 2f >= region.Width )    frameSize.X = region.Width * 0.5f;
                        if ( frameSize.Y * 2f >= region.Height )   frameSize.Y = region.Height * 0.5f;

                        canvas.DrawFrame( region, background, frameSize, true, color );
                    }
                }
            }
        }

        /// <summary>
        /// Draws foreground specied in the style onto the specified canvas and target area
        /// </summary>
        public static void DrawForeground( Canvas2D canvas, ElementStyle style, Rect region )
        {
            var foreground = style.Get<Sprite>( Styles.Foreground );
            // The foreground follows the same steps as the background, using the foreground style
            // keys.
            if ( null != foreground )
            {
                var color     = style.Get<ColorU>( Styles.ForegroundColor );
                var alpha     = style.Get<float>( Styles.ForegroundOpacity );
                if ( alpha < 1f )
                {
                    color = color.MultiplyAlpha( alpha );
                }

                using ( canvas <= style.Get<Blending>( Styles.ForegroundBlending ) )
                {
                    var frameSize = style.Get<Vector2>( Styles.ForegroundFrameSize );
                    var padding   = style.Get<Rect>( Styles.ForegroundPadding );

                    region = region.Deflate( padding ) + style.Get<Vector2>( Styles.ForegroundOffset );

                    if ( frameSize.IsEmpty )
                    {
                        canvas.DrawSprite( region, foreground, color );
                    }
                    else
                    {
                        if ( frameSize.X * 2f >= region.Width )    frameSize.X = region.Width * 0.5f;
                        if ( frameSize.Y * 2f >= region.Height )   frameSize.Y = region.Height * 0.5f;

                        canvas.DrawFrame( region, foreground, frameSize, true, color );
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the sprite methods, this one checks nothing and always draws. The font, layout,
        /// padding and offset all come from the style.
        /// </summary>
        public static void DrawText( Canvas2D canvas, ElementStyle style, Rect region, string text )
        {
            var color = style.Get<ColorU>( Styles.TextColor );
            var alpha = style.Get<float>( Styles.TextOpacity );
            // The same opacity rule as for sprites applies to the text color.
            if ( alpha < 1f )
            {
                color = color.MultiplyAlpha( alpha );
            }


            using ( canvas <=  style.Get<Blending>( Styles.TextBlending ) )
            {
                canvas.DrawTextLayout( 
                    style.Get<SpriteFont>( Styles.TextFont ), 
                    region.Deflate( style.Get<Rect>( Styles.TextPadding ) ) + style.Get<Vector2>( Styles.TextOffset ), 
                    text, 
                    style.Get<TextLayout>( Styles.TextLayout ), 
                    color );
            }
        }
    }
}
