/*
 * Tracks mouse state for one window by watching Windows messages in the application's message loop
 * and turning them into position, button, wheel and click events. PreFilterMessage is the single
 * entry point. It updates the shared fields: current and previous location, the held-button mask,
 * the wheel total and the per-button press records. The ProcessMouse helpers then raise a general
 * event followed by the button-specific one. Clicks are derived rather than received: a press
 * records where it happened, and the matching release raises Click only if it lands nearby and no
 * double-click came between.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using Vortex.Interop.Platform;

#endregion

namespace Vortex.Input {
    /// <summary>
    /// An <see cref="IMouse"/> implementation that listens to mouse input over a window, and handles it in a non-blocking way.
    /// </summary>
    public class MouseListener : IMouse, IMessageFilter {
        /// <summary>
        /// Record of one button press, kept per button so the release can decide whether it
        /// completes a click.
        /// </summary>
        protected struct ButtonDownInfo {
            private Point _location;
            private DateTime _timeStamp;
            /// <summary>
            /// Set when a double-click arrives, so the release that follows raises no Click.
            /// </summary>
            private bool _discarded;

            public ButtonDownInfo(Point location) {
                _location = location;
                _timeStamp = DateTime.Now;
                _discarded = false;
            }
            
            public Point Location { get { return _location; } }

            public DateTime TimeStamp { get { return _timeStamp; } }

            public bool IsDiscarded { get { return _discarded; } }

            public void Discard() {
                _discarded = true;
            }

            /// <summary>
            /// Both axes must differ by less than 8 pixels. A press at (10,10) with a release at
            /// (17,10) is a click, but a release at (18,10) is not.
            /// </summary>
            public bool CanClick(Point buttonUpLocation) {
                return !_discarded &&
                       Math.Abs(buttonUpLocation.X - _location.X) < 8 &&
                       Math.Abs(buttonUpLocation.Y - _location.Y) < 8;
            }
        }

        /// <summary>
        /// One slot per button, indexed by (int)button - 1, so the left, right and middle
        /// MouseButton values must map to 1 through 3.
        /// </summary>
        private ButtonDownInfo[] _buttonDownInfo = new ButtonDownInfo[3];

        private IntPtr _window;

        /// <summary>
        /// Location before the latest move message; together with _location it gives LocationDelta.
        /// </summary>
        private Point _previousLocation;
        private Point _location;
        /// <summary>
        /// Running sum of wheel notches, never reset here.
        /// </summary>
        private int _totalWheelValue;
        /// <summary>
        /// Bitmask of held buttons, set on press and cleared on release.
        /// </summary>
        private MouseButtons _buttonStates;

        public MouseListener(IntPtr windowHandle) {
            _window = windowHandle;
        } 
            
        #region System.Windows.Forms.IMessageFilter

        /// <summary>
        /// Returning false lets every message continue to its normal destination, so the listener
        /// only observes.
        /// </summary>
        public bool PreFilterMessage(ref Message m) {
            if (m.Msg == WinApi.WM_MOUSEWHEEL) {
                // special handling for the mouse wheel message outside of client window.
                // we will only capture the event if the cursor currently is over the window
                if (IsOverWindow) {
                    // Integer division turns the raw delta into whole notches, truncating toward
                    // zero, so a raw delta smaller than the base adds nothing. The event reports
                    // the last position seen in a move message, not coordinates taken from the
                    // wheel message.
                    int delta = WinApi.GetWheelDeltaParam(m.WParam.ToInt32())/WinApi.WHEEL_DELTA_BASE;

                    _totalWheelValue += delta;
                    if (Wheel != null)
                        Wheel(new MouseWheelActionInfo(delta, _location, GetKeyStates(ref m)));
                }
            }
            else if (m.HWnd == _window) {
                // Apart from the wheel, only messages addressed to the tracked window handle are
                // handled; all others are ignored.
                switch ((WM) m.Msg) {
                    case WM.MOUSEMOVE:
                        // Shifted before overwriting so the Move event and LocationDelta see the
                        // step just taken.
                        _previousLocation = _location;
                        _location = GetLocation(ref m);
                        if (Move != null)
                            Move(new MouseMoveActionInfo(_location, _previousLocation, GetKeyStates(ref m)));
                        break;

                    case WM.LBUTTONDOWN:
                        ProcessMouseDown(MouseButton.Left, MouseButtons.Left, ref m);
                        break;

                    case WM.RBUTTONDOWN:
                        ProcessMouseDown(MouseButton.Right, MouseButtons.Right, ref m);
                        break;

                    case WM.MBUTTONDOWN:
                        ProcessMouseDown(MouseButton.Middle, MouseButtons.Middle, ref m);
                        break;

                    case WM.LBUTTONUP:
                        ProcessMouseUp(MouseButton.Left, MouseButtons.Left, ref m);
                        break;

                    case WM.RBUTTONUP:
                        ProcessMouseUp(MouseButton.Right, MouseButtons.Right, ref m);
                        break;

                    case WM.MBUTTONUP:
                        ProcessMouseUp(MouseButton.Middle, MouseButtons.Middle, ref m);
                        break;

                    // Windows sends a double-click message in place of the second press. It is
                    // therefore first handled as a press, which keeps button state and the press
                    // record current, and the record is then discarded so the following release
                    // raises no Click.
                    case WM.LBUTTONDBLCLK:
                        ProcessMouseDown(MouseButton.Left, MouseButtons.Left, ref m);
                        ProcessDoubleClick(MouseButton.Left, ref m);
                        break;

                    case WM.RBUTTONDBLCLK:
                        ProcessMouseDown(MouseButton.Right, MouseButtons.Right, ref m);
                        ProcessDoubleClick(MouseButton.Right, ref m);
                        break;

                    case WM.MBUTTONDBLCLK:
                        ProcessMouseDown(MouseButton.Middle, MouseButtons.Middle, ref m);
                        ProcessDoubleClick(MouseButton.Middle, ref m);
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Raises the up events before checking the press record, so Click always follows ButtonUp.
        /// The position used is the last tracked one, not the one in the message.
        /// </summary>
        private void ProcessMouseUp(MouseButton button, MouseButtons buttonFilter, ref Message m) {
            _buttonStates &= ~buttonFilter;
            MouseButtonActionInfo info = new MouseButtonActionInfo(button, _location, GetKeyStates(ref m));

            if (ButtonUp != null) ButtonUp(info);
            if (button == MouseButton.Left && LeftButtonUp != null) LeftButtonUp(info);
            if (button == MouseButton.Middle && MiddleButtonUp != null) MiddleButtonUp(info);
            if (button == MouseButton.Right && RightButtonUp != null) RightButtonUp(info);

            // A copy is enough here because the record is only read.
            ButtonDownInfo di = _buttonDownInfo[(int) button - 1];
            if (di.CanClick(_location)) {
                if (Click != null) Click(info);
                if (button == MouseButton.Left && LeftClick != null) LeftClick(info);
                if (button == MouseButton.Middle && MiddleClick != null) MiddleClick(info);
                if (button == MouseButton.Right && RightClick != null) RightClick(info);
            }
        }

        /// <summary>
        /// Writing a fresh record at the current location also clears any earlier discard for this
        /// button.
        /// </summary>
        private void ProcessMouseDown(MouseButton button, MouseButtons buttonFilter, ref Message m) {
            _buttonStates |= buttonFilter;
            _buttonDownInfo[(int) button - 1] = new ButtonDownInfo(_location);

            MouseButtonActionInfo eventInfo = new MouseButtonActionInfo(button, _location, GetKeyStates(ref m));

            if (ButtonDown != null) {
                ButtonDown(eventInfo);
            }
            if (button == MouseButton.Left && LeftButtonDown != null) {
                LeftButtonDown(eventInfo);
            }
            if (button == MouseButton.Middle && MiddleButtonDown != null) {
                MiddleButtonDown(eventInfo);
            }
            if (button == MouseButton.Right && RightButtonDown != null) {
                RightButtonDown(eventInfo);
            }
        }

        private void ProcessDoubleClick(MouseButton button, ref Message m) {
            // Called on the array element itself so the change lands in the stored struct; on a
            // local copy it would be lost and the next release would still click.
            _buttonDownInfo[(int) button - 1].Discard();

            MouseButtonActionInfo eventInfo = new MouseButtonActionInfo(button, _location, GetKeyStates(ref m));

            if (DoubleClick != null)
                DoubleClick(eventInfo);
            if (button == MouseButton.Left && LeftDoubleClick != null)
                LeftDoubleClick(eventInfo);
            if (button == MouseButton.Middle && MiddleDoubleClick != null)
                MiddleDoubleClick(eventInfo);
            if (button == MouseButton.Right && RightDoubleClick != null)
                RightDoubleClick(eventInfo);
        }

        private Point GetLocation(ref Message m) {
            return new Point(
                WinApi.GetXParam(m.LParam.ToInt32()),
                WinApi.GetYParam(m.LParam.ToInt32())
                );
        }

        private KeyStates GetKeyStates(ref Message m) {
            // The raw flags are cast directly, so the KeyStates values must match the bits this
            // helper returns.
            return (KeyStates) WinApi.GetKeyStateParam(m.WParam.ToInt32());
        }

        /// <summary>
        /// Cursor.Position is in screen coordinates, hence the conversion. Setting both locations
        /// to the target makes LocationDelta read zero after a programmatic move instead of showing
        /// a jump.
        /// </summary>
        private void SetCursorLocation(Point location) {
            Cursor.Position = WinApi.ClientToScreen(_window, location);
            _location = location;
            _previousLocation = location;

        }

        #endregion

        #region Mouse.IMouse

        /// <inheritdoc cref="IMouse"/>
        public Point Location {
            get { return _location; }
            set { SetCursorLocation(value); }
        }

        /// <inheritdoc cref="IMouse"/>
        public Point PreviousLocation {
            get { return _previousLocation; }
        }

        /// <inheritdoc cref="IMouse"/>
        public Point LocationDelta {
            // For example, previous (5,5) and current (8,3) give (3,-2).
            get { return new Point(_location.X - _previousLocation.X, _location.Y - _previousLocation.Y); }
        }

        /// <inheritdoc cref="IMouse"/>
        public int WheelValue {
            get { return _totalWheelValue; }
        }

        /// <inheritdoc cref="IMouse"/>
        public bool IsOverWindow {
            // True only for a client-area hit; any other hit-test result gives false.
            get { return WinApi.TestWindowPoint(_window) == HitTestResult.HTCLIENT; }
        }

        /// <inheritdoc cref="IMouse"/>
        public bool IsLeftDown {
            get { return (_buttonStates & MouseButtons.Left) != 0; }
        }

        /// <inheritdoc cref="IMouse"/>
        public bool IsMiddleDown {
            get { return (_buttonStates & MouseButtons.Middle) != 0; }
        }

        /// <inheritdoc cref="IMouse"/>
        public bool IsRightDown {
            get { return (_buttonStates & MouseButtons.Right) != 0; }
        }

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler ButtonDown;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler ButtonUp;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler Click;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler DoubleClick;

        /// <inheritdoc cref="IMouse"/>
        public event MouseMoveActionHandler Move;

        /// <inheritdoc cref="IMouse"/>
        public event MouseWheelActionHandler Wheel;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler LeftButtonDown;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler RightButtonDown;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler MiddleButtonDown;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler LeftButtonUp;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler MiddleButtonUp;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler RightButtonUp;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler LeftClick;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler MiddleClick;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler RightClick;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler LeftDoubleClick;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler MiddleDoubleClick;

        /// <inheritdoc cref="IMouse"/>
        public event MouseButtonActionHandler RightDoubleClick;

        #endregion
    }
}
