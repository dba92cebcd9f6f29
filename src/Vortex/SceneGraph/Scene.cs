/*
 * A top-level container whose hit test accepts every point, so it reports containing any location
 * regardless of bounds. Activation and deactivation only delegate to the base scene.
 */
using Vortex.Drawing;

namespace Vortex.SceneGraph
{
    /// <summary>
    /// General top-level UI container-type class.
    /// </summary>
    public class Scene : BaseScene
    {
        #region HitTest
        public override bool ContainsPoint(Vector2 point)
        {
            return true;
        }
        #endregion

        #region Overridden Behaviors
        protected internal override void Activate()
        {
            base.Activate();
        }

        protected internal override void Deactivate()
        {
            base.Deactivate();
        }
        #endregion
    }
}
