using System.Drawing;

namespace Vortex.Input
{
	/// <summary>
	/// Mouse button action info.
	/// </summary>
	public class MouseButtonActionInfo : MouseActionInfo
	{
		/// <summary>
		/// Adds to the base location and key states the button that raised the event, fixed at
		/// construction.
		/// </summary>
		private MouseButton _button;

		/// <summary>
		/// Constructs MouseButtonActionInfo.
		/// </summary>
		/// <param name="button"></param>
		/// <param name="location"></param>
		/// <param name="keyStates"></param>
		public MouseButtonActionInfo(MouseButton button, Point location, KeyStates keyStates)
			: base(location, keyStates)
		{
			_button = button;
		}

		/// <summary>
		/// Get mouse button for which event has occurred.
		/// </summary>
		public MouseButton Button
		{
			get { return _button; }
		}
	}
}
