/*
 * Slides the old scene out and the new scene in along a direction vector, offsetting both by the
 * canvas size times that direction.
 */
using System;
using Vortex.Drawing;

namespace Vortex.SceneGraph.Effects
{
    public class SlideSceneSwitchEffect : BaseSceneSwitchEffect
    {
        Vector2 _direction;

        public SlideSceneSwitchEffect(Vector2 direction)
        {
            _direction = direction;
        }

        public override void Draw(Canvas2D canvas)
        {
            // Squaring the progress makes the slide start slowly and speed up. With direction (1,
            // 0), at 0 the new scene sits one canvas width to the left, and at 1 the old scene
            // sits one width to the right.
            float progress = Context.Progress * Context.Progress;

            canvas.DrawSprite(
                canvas.Region + canvas.Size * _direction * progress,
                Context.OldSceneSprite,
                ColorU.Blank);

            canvas.DrawSprite(
                canvas.Region - canvas.Size * _direction * (1.0f - progress),
                Context.NewSceneSprite,
                ColorU.Blank);
        }
    }

}
