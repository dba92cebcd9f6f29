/*
 * Holds the state of an input event, fixed at construction. The base class keeps the key and
 * button flags and answers bit tests on them. The mouse class adds a location. Its subclasses add
 * either a wheel delta, or a previous location together with the movement between the two
 * locations.
 */
using System.Drawing;

namespace Vortex.Input
{
	/*
	 * Represents a base class for all message infos
	 */
	public abstract class InputActionInfo
	{
		private KeyStates _keyStates;
		
		protected InputActionInfo( KeyStates keyStates )
		{
			_keyStates = keyStates;
		}

		public KeyStates KeyStates
		{
			get
			{
				return _keyStates;
			}
		}
		
		public bool IsControlDown
		{
			get
			{
				// True only when the Control bit is set, whatever other flags are present. With
				// Control and Shift both held, this check and IsShiftDown are both true.
				return KeyStates.Control == ( _keyStates & KeyStates.Control );
			}
		}
		public bool IsShiftDown
		{
			get
			{
				return KeyStates.Shift == ( _keyStates & KeyStates.Shift );
			}
		}
		public bool IsLeftButtonDown
		{
			get
			{
				return KeyStates.LeftButton == ( _keyStates & KeyStates.LeftButton );
			}
		}
		public bool IsMiddleButtonDown
		{
			get
			{
				return KeyStates.MiddleButton == ( _keyStates & KeyStates.MiddleButton );
			}
		}
		public bool IsRightButtonDown
		{
			get
			{
				return KeyStates.RightButton == ( _keyStates & KeyStates.RightButton );
			}
		}
	}

	/*
	 * Represents a base class for all mouse message infos
	 */
	public abstract class MouseActionInfo : InputActionInfo
	{
		/// <summary>
		/// Protected rather than private, so subclasses can reach the location directly.
		/// </summary>
		protected Point _location;
		
		public MouseActionInfo( Point location, KeyStates keyStates ) : base( keyStates )
		{
			_location = location;
		}
		
		public Point Location
		{
			get
			{
				return _location;
			}
		}
	}
	
	/*
	 * Represents a mouse wheel action info
	 */
	public class MouseWheelActionInfo : MouseActionInfo
	{
		private int _wheelDelta;
		
		public MouseWheelActionInfo( int wheelDelta, Point location, KeyStates keyStates ) 
			: base( location, keyStates )
		{
			_wheelDelta = wheelDelta;
		}
		
		public int WheelDelta
		{
			get
			{
				return _wheelDelta;
			}
		}
	}

	/*
	 * Represents mouse move action info
	 */
	public class MouseMoveActionInfo : MouseActionInfo
	{
		private Point _previousLocation;

		public MouseMoveActionInfo( Point location, Point previousLocation, KeyStates keyStates ) 
			: base( location, keyStates )
		{
			_previousLocation = previousLocation;
		}
		
		public Point PreviousLocation
		{
			get
			{
				return _previousLocation;
			}
		}
		public Point LocationDelta
		{
			get
			{
				// The current location minus the previous one. For example, a move from (7, 9) to
				// (10, 5) gives (3, -4).
				return new Point( Location.X - PreviousLocation.X,
				                  Location.Y - PreviousLocation.Y );
			}
		}
	}
}
