/*
 * Draws the background over the full bounds, then trims the bounds by a margin proportional to the
 * unfilled fraction and draws the foreground in what remains. Reversing makes the bar fill from
 * the opposite end.
 */
using Vortex.Drawing;

namespace Vortex.SceneGraph.Gui
{
    /// <summary>
    /// Simple widget designed for simple rendering of progress bars.
    /// </summary>
    public class ProgressBar : RangeWidget
    {
        protected override void Draw(Canvas2D canvas)
        {
            Rect elementBounds = this.ElementBounds;
            DrawBackground(canvas, elementBounds);

            // cutoutRect holds per-side amounts for Deflate, and only one side is ever set.
            Rect cutoutRect = new Rect();
            float margin;

            if (this.Orientation == Orientation.Horizontal)
            {
                // For example, width 200 and ValueRatio 0.25 give a margin of 150. Without
                // reversal the right 150 is trimmed, leaving a 50-wide fill at the left.
                margin = (1 - ValueRatio) * elementBounds.Width;

                if (IsReversed)
                {
                    cutoutRect.Left = margin;
                }
                else
                {
                    cutoutRect.Right = margin;
                }
            }
            else
            {
                margin = (1 - ValueRatio) * elementBounds.Height;

                if (IsReversed)
                {
                    cutoutRect.Top = margin;
                }
                else
                {
                    cutoutRect.Bottom = margin;
                }
            }

            elementBounds = elementBounds.Deflate(cutoutRect);

            DrawForeground(canvas, elementBounds);
        }
    }
}
