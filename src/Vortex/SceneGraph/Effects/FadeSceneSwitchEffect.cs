/*
 * Draws a scene switch as a fade: in the first half of Context.Progress the old scene sprite is
 * drawn with a tint that shrinks to zero, and in the second half the new scene sprite is drawn
 * with a tint that grows back to full.
 */
using System;
using Vortex.Drawing;

namespace Vortex.SceneGraph.Effects
{
    public class FadeSceneSwitchEffect : BaseSceneSwitchEffect
    {
        public override void Draw(Canvas2D canvas)
        {
            float factor = Context.Progress;

            if (factor < 0.5f)
            {
                // Maps progress 0..0.5 to 1..0. For example, progress 0.25 gives (0.5 - 0.25) * 2
                // = 0.5, and the tint's alpha stays at 255.
                factor = (.5f - factor) * 2f;
                canvas.DrawSprite(canvas.Region, Context.OldSceneSprite,
                                  new ColorU(ColorU.Blank * factor, 255));
            }
            else
            {
                // Maps progress 0.5..1 to 0..1. For example, progress 0.75 gives 0.5.
                factor = (factor - .5f) * 2f;
                canvas.DrawSprite(canvas.Region, Context.NewSceneSprite,
                                  new ColorU(ColorU.Blank * factor, 255));
            }
        }
    }
}
