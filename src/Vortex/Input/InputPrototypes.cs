namespace Vortex.Input
{
	/// <summary>Handles a key going down or up.</summary>
	public delegate void KeyActionHandler(VirtualKey key);

	/// <summary>Handles a typed character.</summary>
	public delegate void CharActionHandler(char charCode);

	/// <summary>Handles a mouse button action: down, up, click or double click.</summary>
	public delegate void MouseButtonActionHandler(MouseButtonActionInfo info);

	/// <summary>Handles a mouse move.</summary>
	public delegate void MouseMoveActionHandler(MouseMoveActionInfo info);

	/// <summary>Handles a turn of the mouse wheel.</summary>
	public delegate void MouseWheelActionHandler(MouseWheelActionInfo info);

	/// <summary>
	/// Keyboard input the scene graph reads.
	/// </summary>
	public interface IKeyboard
	{
		/// <summary>Tells whether a key is down at the last update.</summary>
		bool IsDown(Key key);

		event KeyActionHandler KeyDown;

		event KeyActionHandler KeyUp;

		event CharActionHandler EnterChar;
	}

	/// <summary>
	/// Mouse input the scene graph reads.
	/// </summary>
	public interface IMouse
	{
		bool IsLeftDown { get; }

		bool IsMiddleDown { get; }

		bool IsRightDown { get; }

		event MouseButtonActionHandler ButtonDown;

		event MouseButtonActionHandler ButtonUp;

		event MouseButtonActionHandler DoubleClick;

		event MouseMoveActionHandler Move;

		event MouseWheelActionHandler Wheel;
	}

	/// <summary>
	/// Mouse buttons; each value less one indexes the listener's per-button records.
	/// </summary>
	public enum MouseButton
	{
		None = 0,
		Left = 1,
		Middle = 2,
		Right = 3
	}

	/// <summary>
	/// Keys and buttons held during an input action. The mouse ones and Shift and Control have the
	/// bits of a mouse message's wParam (MK_*); the names in pairs are the same bits.
	/// </summary>
	[System.Flags]
	public enum KeyStates
	{
		None = 0,
		LeftButton = 0x1,
		RightButton = 0x2,
		Shift = 0x4,
		Control = 0x8,
		MiddleButton = 0x10,
		Alt = 0x80,
		MouseLeft = LeftButton,
		MouseRight = RightButton,
		MouseMiddle = MiddleButton,
		AnyShift = Shift,
		AnyControl = Control,
		AnyAlt = Alt
	}
}
