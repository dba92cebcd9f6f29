using System;
using Vortex.Drawing;
using Vortex.Input;

namespace Vortex.SceneGraph
{
	/// <summary>
	/// Holds information about stream of mouse input events
	/// </summary>
	public class MouseEventInfo : InputEventInfo
	{
		/// <summary>
		/// Constructs MouseEventInfo
		/// </summary>
		/// <param name="eventTarget">Target element of event</param>
		/// <param name="location">Mouse pointer location</param>
		/// <param name="button">Mouse button code</param>
		/// <param name="wheelDelta">Mouse wheel delta</param>
		/// <param name="keyStates">Key state flags</param>
		public MouseEventInfo(Element eventTarget, Vector2 location,
			MouseButton button, Int32 wheelDelta, KeyStates keyStates) : base(eventTarget, keyStates)
		{
			// The location is stored as given, in whatever coordinate space the caller used.
			_location = location;
			_button = button;
			_wheelDelta = wheelDelta;
		}

		/// <summary>
		/// Mouse pointer location
		/// </summary>
		public Vector2 Location
		{
			get { return _location; }
		}

		/// <summary>
		/// X coordinate of mouse pointer location
		/// </summary>
		public Single X
		{
			get { return _location.X; }
		}

		/// <summary>
		/// Y coordinate of mouse pointer location
		/// </summary>
		public Single Y
		{
			
			get { return _location.Y; }
		}

		/// <summary>
		/// Wheel delta
		/// </summary>
		public Int32 WheelDelta
		{
			// The raw delta is passed through without scaling.
			get { return _wheelDelta; }
		}

		/// <summary>
		/// Meaning button
		/// </summary>
		public MouseButton Button
		{
			// This is the button code as reported with the event; its meaning depends on the kind
			// of event.
			get { return _button; }
		}

		private Vector2 _location;
		private MouseButton _button;
		private Int32 _wheelDelta;
	}
}
