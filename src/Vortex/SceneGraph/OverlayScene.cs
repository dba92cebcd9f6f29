using Vortex.Drawing;
using Vortex.SceneGraph.Effects;

namespace Vortex.SceneGraph
{
    /// <summary>
    /// Represents a scene that causes input events to cascade to underlying scenes.
    /// </summary>
    /// <example>
    /// <code language="cs">
    /// // This scene is invisible, but scenes under this scene can receive input events.
    /// public class WorldScene : OverlayScene
    /// {
    ///     TileMap _tilemap;
    ///     public override void OnMouseDown(MouseButtonEventArgs args)
    ///     {
    ///         if (args.Button == MouseButton.Left)
    ///         {
    ///             Vector2 worldPos = Resolution.ToVirtual(args.Position);
    ///             var tile = _tilemap.FindTileAt(worldPos);
    ///             if (tile != null)
    ///             {
    ///                  tile.Flip();                 
    ///             }
    ///         }
    ///     }
    ///     
    ///     public override void OnMouseMove(ScreenCoordEventArgs args)
    ///     {
    ///         Vector2 worldPos = Resolution.ToVirtual(args.Position);
    ///         Log.Information("Mouse pos: " + worldPos);
    ///     }
    /// }
    /// </code>
    /// </example>
    public class OverlayScene : BaseScene
    {
        public OverlayScene()
        {
        }

        /// <summary>
        /// Hit-test for a point.
        /// <para>OverlayScene has no visual representation, so we ignore mouse and return false.</para>
        /// </summary>
        /// <param name="point">The point to be checked.</param>
        /// <returns><b>true</b> if point is visible on this scene; otherwise <b>false</b>.</returns>
        public override bool ContainsPoint(Vector2 point)
        {
            // Always false whatever the point, so hit-testing never lets this scene claim a
            // position over the scenes beneath it.
            return false;
        }
    }
}
