/*
 * InputManager turns the ScreenManager's raw mouse and keyboard events into element events. Each
 * mouse event first hit-tests the input target elements to find the pointed element and updates
 * hover state. Pressing a button captures the hovered element and tries to focus it. While
 * captured, moves, hover and release go to that element. Mouse events can bubble from the target
 * up through its parents. Keys and characters go only to the focused element.
 */
using System;
using Vortex.Input;
using Vortex.Drawing;

namespace Vortex.SceneGraph
{
	public class InputManager
	{
		protected enum MouseEventType
		{
			MouseMove,
			MouseDown,
			MouseUp,
			Click,
			DoubleClick,
			MouseOver,
			MouseOut,
			MouseWheel,
		};

		internal InputManager(ScreenManager sceneManager)
		{
			_sceneManager = sceneManager;

			_sceneManager.Mouse.ButtonDown += this.MouseButtonDown;
			_sceneManager.Mouse.ButtonUp += this.MouseButtonUp;
			_sceneManager.Mouse.DoubleClick += this.MouseDoubleClick;
			_sceneManager.Mouse.Move += this.MouseMove;
			_sceneManager.Mouse.Wheel += this.MouseWheel;

			_sceneManager.Keyboard.KeyDown += this.KeyDown;
			_sceneManager.Keyboard.KeyUp += this.KeyUp;
			_sceneManager.Keyboard.EnterChar += this.InputChar;
		}

	#region Mouse Eventing
		/// <summary>
		/// Top elements are tried in the order GetInputTargetElements returns them, and the first
		/// hit wins; if none hits, pointed and hovered both become null.
		/// </summary>
		void UpdateMousePointer(System.Drawing.Point location)
		{
			_previousLocation = _location;
			_location = new Vector2(location);

			_pointedElement = null;
			foreach (var topElement in _sceneManager.GetInputTargetElements())
			{
				_pointedElement = topElement.FindElementAtPoint(_location);
				if (null != _pointedElement)
					break;
			}
			this.SetHoveredElement(_pointedElement);
		}

		/// <summary>
		/// Example: dragging off a captured button makes hovered null, so it gets MouseOut; moving
		/// back over it raises MouseOver again. MouseOut reaches the old element before the field
		/// changes, and neither event bubbles.
		/// </summary>
		void SetHoveredElement(Element hoveredElement)
		{
			if (null != _capturedElement)
			{	// While mouse is captured, only the captured element 
				// can be hovered; any other element counts as none.
				if (_capturedElement != hoveredElement)
					hoveredElement = null;
			}

			// Raise event where we can determine whether it is changed...
			bool hoveredChanged = _hoveredElement != hoveredElement;

			if (hoveredChanged)
				if (null != _hoveredElement)
					this.RaiseMouseEvent(_hoveredElement, InputManager.MouseEventType.MouseOut, false);

			_hoveredElement = hoveredElement;

			if (hoveredChanged)
				// NOTE: Mouse might be leaving parent zone but still over 
				// its child when finding out hovered element. Resulting 
				// in useless hovering shifts.
				if (null != _hoveredElement)
				{
					this.RaiseMouseEvent(_hoveredElement, InputManager.MouseEventType.MouseOver, false);

					Game.Cursor = _hoveredElement.Cursor;
				}
				else
					Game.Cursor = (null != _capturedElement) ? 
						_capturedElement.Cursor : GameCursor.Default;
		}

		/// <summary>Capture mouse events to the element.</summary>
		void CaptureElement(Element capturedElement, MouseButton captureButton)
		{
			// Pressing over empty space passes null, so nothing is captured and focus is left as
			// it was.
			if (null != capturedElement)
			{
				_capturedElement = capturedElement;
				_captureButton = captureButton;
				_captureLocation = _location;

				// Focus is settled before MouseDown, so the handler already sees its focused
				// state.
				this.TryFocusElement(capturedElement);
				this.RaiseMouseEvent(capturedElement, InputManager.MouseEventType.MouseDown, captureButton, 0, true);
			}
		}

		/// <summary>
		/// Expects a captured element; MouseUp always reaches it, but Click only if the pointer,
		/// just updated by MouseButtonUp, is still over that same element.
		/// </summary>
		void ReleaseCapture(bool suppressClickEvent)
		{
			this.RaiseMouseEvent(_capturedElement, InputManager.MouseEventType.MouseUp, _captureButton, 0, true);
			if (!suppressClickEvent)
				if (_capturedElement == _pointedElement)
					this.RaiseMouseEvent(_capturedElement, InputManager.MouseEventType.Click, _captureButton, 0, true);

			_capturedElement = null;
			_captureButton = MouseButton.None;
		}
	#endregion

	#region Focus Management
		/// <summary>
		/// Pressing the element that already has focus changes nothing; pressing a non-focusable
		/// element clears focus.
		/// </summary>
		void TryFocusElement(Element element)
		{
			if (element.IsFocusable)
			{
				if (element != _focusedElement)
				{
					this.KillFocus();
					this.SetFocus(element);
				}
			}
			else
				this.KillFocus();
		}

		void SetFocus(Element element)
		{
			_focusedElement = element;
			_focusedElement.ProcessGainFocus();
		}

		void KillFocus()
		{
			if (null != _focusedElement)
			{
				_focusedElement.ProcessLooseFocus();
				_focusedElement = null;
			}
		}
	#endregion

		/// <summary>
		/// Left and right modifier keys are merged, so either Shift key sets AnyShift.
		/// </summary>
		KeyStates GetKeyStates()
		{
			return
				(KeyStates)
				(UInt16)(
				(_sceneManager.Mouse.IsLeftDown ? KeyStates.MouseLeft : 0) |
				(_sceneManager.Mouse.IsRightDown ? KeyStates.MouseRight : 0) |
				(_sceneManager.Mouse.IsMiddleDown ? KeyStates.MouseMiddle : 0) |
				((_sceneManager.Keyboard.IsDown(Key.LeftControl) ||
				_sceneManager.Keyboard.IsDown(Key.RightControl)) ? KeyStates.AnyControl : 0) |
				((_sceneManager.Keyboard.IsDown(Key.LeftShift) ||
				_sceneManager.Keyboard.IsDown(Key.RightShift)) ? KeyStates.AnyShift : 0) |
				((_sceneManager.Keyboard.IsDown(Key.LeftAlt) ||
				_sceneManager.Keyboard.IsDown(Key.RightAlt)) ? KeyStates.AnyAlt : 0)
				);
		}

		void SendEvent(Element target, MouseEventType eventType, MouseEventInfo eventInfo)
		{
			switch (eventType)
			{
				case MouseEventType.MouseMove: target.ProcessMouseMove(eventInfo); break;
				case MouseEventType.MouseOut: target.ProcessMouseOut(eventInfo); break;
				case MouseEventType.MouseOver: target.ProcessMouseOver(eventInfo); break;
				case MouseEventType.MouseDown: target.ProcessMouseDown(eventInfo); break;
				case MouseEventType.MouseUp: target.ProcessMouseUp(eventInfo); break;
				case MouseEventType.Click: target.ProcessClick(eventInfo); break;
				case MouseEventType.DoubleClick: target.ProcessDoubleClick(eventInfo); break;
			}
		}

		void RaiseMouseEvent(Element originalTarget, MouseEventType eventType, bool bubbleEvents)
		{
			this.RaiseMouseEvent(originalTarget, eventType, MouseButton.None, 0, bubbleEvents);
		}

		/// <summary>
		/// A disabled or invisible original target drops the whole event, parents included; when
		/// bubbling, each parent gets the position converted through its own ScreenTransform while
		/// OriginalTarget stays the first element.
		/// </summary>
		void RaiseMouseEvent(Element originalTarget, MouseEventType eventType, MouseButton button, int wheelDelta, bool bubbleEvents)
		{
			KeyStates keyStates = this.GetKeyStates();

			bubbleEvents = bubbleEvents && originalTarget.IsEventBubblingEnabled;

			if (!originalTarget.IsEnabled || !originalTarget.IsVisible)
				return;

			// With bubbling the event goes on from the original target up through its parents.
			for (Element target = originalTarget; null != target; target = bubbleEvents ? target.Parent : null)
			{
				var targetScreenMatrix = target.ScreenTransform;

				MouseEventInfo eventInfo = new MouseEventInfo(originalTarget, targetScreenMatrix.ReverseMultiply(_location), button, wheelDelta, keyStates);

				this.SendEvent(target, eventType, eventInfo);
			}
		}

		void MouseButtonDown(MouseButtonActionInfo info)
		{
			this.UpdateMousePointer(info.Location);

			// A second button pressed during a capture is ignored, so capture stays with the first
			// button.
			if (null == _capturedElement)
				this.CaptureElement(_hoveredElement, info.Button);
		}

		void MouseButtonUp(MouseButtonActionInfo info)
		{
			this.UpdateMousePointer(info.Location);

			// Only releasing the button that started the capture ends it.
			if (_captureButton == info.Button)
				this.ReleaseCapture(false);
		}

		void MouseDoubleClick(MouseButtonActionInfo info)
		{
			this.UpdateMousePointer(info.Location);

			// Double clicks need no capture; during a capture only the captured element can be
			// hovered, so only it can receive them.
			if (null != _hoveredElement)
				this.RaiseMouseEvent(_hoveredElement, MouseEventType.DoubleClick, info.Button, 0, true);
		}

		void MouseMove(MouseMoveActionInfo info)
		{
			this.UpdateMousePointer(info.Location);

			// A captured element keeps getting moves when the pointer leaves it, as in a drag;
			// with no capture, _captureButton is passed as the button.
			Element eventTarget = _capturedElement ?? _pointedElement;
			if (null != eventTarget)
				this.RaiseMouseEvent(eventTarget, MouseEventType.MouseMove, _captureButton, 0, true);
		}

		void MouseWheel(MouseWheelActionInfo info)
		{
		}

		/// <summary>
		/// Keys arriving while nothing has focus are dropped.
		/// </summary>
		void KeyUp(VirtualKey key)
		{
			if (null != _focusedElement)
			{
				_focusedElement.ProcessKeyUp(new KeyboardEventInfo(_focusedElement, key, this.GetKeyStates()));
			}
		}

		void KeyDown(VirtualKey key)
		{
			if (null != _focusedElement)
			{
				_focusedElement.ProcessKeyDown(new KeyboardEventInfo(_focusedElement, key, this.GetKeyStates()));
			}
		}

		void InputChar(Char charCode)
		{
			if (null != _focusedElement)
			{
				_focusedElement.ProcessChar(new KeyboardEventInfo(_focusedElement, charCode, this.GetKeyStates()));
			}
		}

	#region Member Data
		ScreenManager _sceneManager;
		Element _pointedElement;
		Element _hoveredElement;

		Element _capturedElement;
		MouseButton _captureButton;

		Element _focusedElement;

		Vector2 _location;
		Vector2 _captureLocation;
		Vector2 _previousLocation;
	#endregion
	}
}
