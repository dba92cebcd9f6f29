/*
 * A label with a toggleable check mark. Draw splits the element bounds into a square check-mark
 * area and a text area. It paints the style background only inside the square, adds the foreground
 * sprite when checked, and draws text in the remainder. A left click flips IsChecked before the
 * base click handling runs.
 */
using Vortex.Drawing;
using Vortex.Input;
using Vortex.SceneGraph.CSS;

namespace Vortex.SceneGraph.Gui
{
    public class Checkbox : Label
    {
        private bool _isChecked;

        public virtual bool IsChecked
        {
            get { return _isChecked; }
            set 
            { 
                _isChecked = value;
                // Style.Discard is called on every assignment, even when the value did not change.
                Style.Discard();
            }
        }

        protected override void Draw(Canvas2D canvas)
        {
            Rect checkMarkRegion, textRegion;
            ComputeRegions(out checkMarkRegion, out textRegion);
            // The background covers only the check-mark square, not the text area.
            StyleDrawer.DrawBackground(canvas, Style, checkMarkRegion);

            if (this.IsChecked)
            {
                DrawCheckMark(canvas, checkMarkRegion);
            }

            if (!string.IsNullOrEmpty(this.Text))
            {
                StyleDrawer.DrawText(canvas, Style, textRegion, Text);
            }
        }

        private void DrawCheckMark(Canvas2D canvas, Rect region)
        {
            Sprite markSprite = Style.Get<Sprite>(Styles.Foreground);

            if (null != markSprite)
            {
                ColorU markColor = Style.Get<ColorU>(Styles.ForegroundColor);
                float markOpacity = Style.Get<float>(Styles.ForegroundOpacity);

                // The alpha is multiplied only when the opacity is below 1, so a fully opaque mark
                // keeps the style color untouched.
                if (markOpacity < 1)
                {
                    markColor = markColor.MultiplyAlpha(markOpacity);
                }

                // The foreground blending applies only inside this using block, so the text drawn
                // later uses the canvas's earlier blending.
                using (canvas <= Style.Get<Blending>(Styles.ForegroundBlending))
                {
                    // The foreground padding shrinks the square before the sprite is stretched
                    // into it.
                    region = region.Deflate(Style.Get<Rect>(Styles.ForegroundPadding));
                    canvas.DrawSprite(region, markSprite, markColor);
                }
            }
        }

        private void ComputeRegions(out Rect checkMarkRegion, out Rect textRegion)
        {
            Rect elementBounds = this.ElementBounds;

            // The square's side is the shorter dimension. For example, 120x20 bounds give a 20x20
            // mark at the left with text in the 100x20 rest; 20x60 bounds give a 20x20 mark on top
            // with text below.
            if (elementBounds.Width > elementBounds.Height)
            {
                checkMarkRegion = Rect.FromBox(elementBounds.LeftTop, new Vector2(elementBounds.Height));
                textRegion = new Rect(checkMarkRegion.RightTop, elementBounds.RightBottom);
            }
            else
            {
                checkMarkRegion = Rect.FromBox(elementBounds.LeftTop, new Vector2(elementBounds.Width));
                textRegion = new Rect(checkMarkRegion.LeftBottom, elementBounds.RightBottom);
            }
        }

        protected internal override void ProcessClick(MouseEventInfo eventInfo)
        {
            if (eventInfo.Button == MouseButton.Left)
            {
                // Only the left button toggles. Every click is still passed to the base.
                IsChecked = !IsChecked;
            }

            base.ProcessClick(eventInfo);
        }
    }
}
