namespace Vortex.SceneGraph.Gui
{
	/// <summary>
	/// A widget that places its child widgets itself; a child that changes its bounds asks it to
	/// place them again.
	/// </summary>
	public interface IAutoContainer
	{
		void RearrangeWidgets();
	}

	/// <summary>
	/// How a panel places its rows. Horizontally: Left alone keeps them at the left, Left_Center
	/// alone moves them to the right, both centre them. Vertically: Top alone keeps them at the top,
	/// VCenter_Left alone moves them to the bottom, both centre them.
	/// </summary>
	[System.Flags]
	public enum PanelLayout
	{
		Left = 0x1,
		Left_Center = 0x2,
		Top = 0x4,
		VCenter_Left = 0x8
	}

	/// <summary>
	/// Direction in which a range widget's value grows.
	/// </summary>
	public enum Orientation
	{
		Horizontal,
		Vertical
	}
}
