#region Using directives

using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Vortex.Interop;
using Vortex.Interop.DInput;
using Vortex.Interop.Platform;
using Vortex.Utils;

using Vortex.Debugging;

#endregion
namespace Vortex.Input
{
	/// <summary>
	/// An IMessageFilter that represents the current keyboard state.
	/// </summary>
	public class KeyboardListener : IKeyboard, IMessageFilter, IDisposable
	{
		/// <summary>
		/// The value returned by GetKeyDownTime() when the key is not down.
		/// </summary>
		public const float UNPRESSED_DURATION = -1;

		/// <summary>
		/// The window for which to check keyboard events.
		/// </summary>
		private IntPtr _window;

		/// <summary>
		/// The DirectInput Keyboard interface.
		/// </summary>
		private DirectInputKeyboard8 _diKeyboard;

		/// <summary>
		/// The time of the last call to Update().
		/// </summary>
		private PerfTime _updateTime;


		/// <summary>
		/// Constructs a new KeyboardListener.
		/// </summary>
		public KeyboardListener()
		{
			// Each buffer has 256 entries, one per possible byte value of Key.
			_currentStates = new byte[256];
			_lastStates = new byte[256];
			_presstime = new PerfTime[256];

			// Create the input device.
			HResult result =
				DirectInput8
					.Instance
						.CreateKeyboard(ref this._diKeyboard);
			Watcher.AssertCritical(result,
				"Create DirectInput Keyboard Listener");


			// Set the cooperative level.
			HResult hr = _diKeyboard.SetCooperativeLevel(
				IntPtr.Zero,
				DICooperativeLevel.DISCL_NONEXCLUSIVE |
				DICooperativeLevel.DISCL_FOREGROUND);
			Watcher.AssertCritical(hr,
				"Set cooperative level for Keyboard Listener");
		}

		/// <summary>
		/// State of the keys 0~255 at the last call to Update().
		/// </summary>
		private byte[] _currentStates;
		/// <summary>
		/// State of the keys 0~255 at the last time ClearStates was called.
		/// </summary>
		private byte[] _lastStates;
		/// <summary>
		/// The last time each key was pressed.
		/// </summary>
		private PerfTime[] _presstime;

		/// <summary>
		/// Updates the current states of all the keys.
		/// </summary>
		public void Update()
		{
			// Retrieve the current time.
			_updateTime = PerfTime.Now;

			// Store the last known states.
			byte[] aux = _lastStates;
			// Swap the buffers so the previous reading becomes the last state and the older buffer
			// is reused for the new read. This must happen before ReadStates, or the previous
			// reading would be overwritten.
			_lastStates = _currentStates;
			_currentStates = aux;

			// Acquire device before using it.
			_diKeyboard.Acquire();
			// Read the current states.
			if (!_diKeyboard.ReadStates(_currentStates).IsSuccess )
			{
				// If the read fails, every key is treated as up, so any key held before is
				// reported as released on this update.
				Array.Clear(_currentStates, 0, _currentStates.Length);
			}

			// Update the key timing.
			for (int k = 0; k <= 255; ++k)
			{
				// This runs after the read because IsPressed compares the fresh and previous
				// buffers. The time is stamped only on the update where the key goes down, so it
				// marks the start of the hold.
				if (this.IsPressed((Key)(byte)k))
				{
					_presstime[k] = _updateTime;
				}
			}
		}

		/// <summary>
		/// Returns true if the key is down at this check.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <returns>True if the key is down at this check.</returns>
		public bool IsDown(Key key)
		{
			// Only the high bit of a key's state byte means down.
			return (_currentStates[(byte)key] & 0x80) != 0;
		}

		/// <summary>
		/// Returns how long the key has been down for.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <returns>The number of real-world seconds the key has been down for.</returns>
		public float GetKeyDownTime(Key key)
		{
			if (IsDown(key))
				return (float)(_updateTime - _presstime[(byte)key]).Seconds;
			else
				return UNPRESSED_DURATION;
		}

		/// <summary>
		/// Returns true if the key is currently down, but was up at last check.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <returns>True if the key is currently down, but was not up at last check.</returns>
		public bool IsPressed(Key key)
		{
			return IsToggled(key) && IsDown(key);
		}

		/// <summary>
		/// Returns true if the key is currently up, but was down at last check.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <returns>True if the key is currently up, but was not up at last check.</returns>
		public bool IsReleased(Key key)
		{
			return IsToggled(key) && !IsDown(key);
		}

		/// <summary>
		/// Returns true if the key has been pressed or released since last check.
		/// </summary>
		/// <param name="key">The key to check.</param>
		/// <returns>True if the key is currently the opposite of the key at last check, else false.</returns>
		public bool IsToggled(Key key)
		{
			// Only the high bits are compared, so changes in the other bits never count as a
			// toggle.
			return (
					(_currentStates[(byte)key] & 0x80)
					!=
					(_lastStates[(byte)key] & 0x80)
					);
		}

		/// <summary>
		/// Returns true if the shift key is down and the main key is pressed.
		/// </summary>
		/// <param name="shiftKey">The shift key to enquire.</param>
		/// <param name="mainKey">The main key to enquire.</param>
		/// <returns>True if both keys satisfy the pressed condition: shift key is down and main key is pressed.</returns>
		public bool IsPressedCombination(Key shiftKey, Key mainKey)
		{
			// The shift key only needs to be held, so pressing both keys on the same update also
			// counts.
			return IsDown(shiftKey) && IsPressed(mainKey);
		}


		#region IMessageFilter Members

		/// <summary>Handles a key down event.</summary>
		public event KeyActionHandler KeyDown;
		/// <summary>Handles a key up event.</summary>
		public event KeyActionHandler KeyUp;
		/// <summary>Handles a entered char event.</summary>
		public event CharActionHandler EnterChar;





		/// <summary>Filters a windows message, processing specified Windows messages.</summary>
		/// <param name="m">The message to filter.</param>
		/// <returns>Always false, so the message is passed on.</returns>
		public bool PreFilterMessage(ref Message m)
		{
			switch ((WM)m.Msg)
			{
				case WM.CHAR:
					// On char entered.
					if (EnterChar != null) EnterChar((char)(m.WParam.ToInt32() & 0xFFFF));
					break;
				case WM.KEYDOWN:
					// on key down.
					if (KeyDown != null) KeyDown((VirtualKey)(uint)m.WParam.ToInt32());
					break;
				case WM.KEYUP:
					// On key up.
					if (KeyUp != null) KeyUp((VirtualKey)(uint)m.WParam.ToInt32());
					break;
			}

			// Returning false lets the message continue to the window after the events are raised.
			return false;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the keyboard listener.
		/// </summary>
		public void Dispose()
		{
			_diKeyboard.Unacquire();
			_diKeyboard.Dispose();
		}

		#endregion
	}
}
