using Vortex.Drawing;
using Vortex.Input;

namespace Vortex.SceneGraph.Gui
{
	/// <summary>
	/// Push button
	/// </summary>
	public class Button : Label
	{
		/// <summary>
		/// Draws text label
		/// </summary>
		/// <param name="canvas">Canvas for drawing</param>
		protected override void Draw(Canvas2D canvas)
		{
			// The background is drawn first so that the label text appears on top of it.
			DrawBackground(canvas, ElementBounds);
			base.Draw(canvas);
		}
	}
}
