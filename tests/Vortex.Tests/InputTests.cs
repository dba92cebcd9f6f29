/*
 * Drives a real WinForms window with synthetic input from XInput and checks what KeyboardListener
 * and MouseListener report. The listeners are installed as application message filters and removed
 * in finally. The keyboard needs Update calls between inputs to advance its pressed and released
 * states. The mouse asserts rely on the event order, the click distance threshold and double-click
 * handling.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Vortex.Input;
using Xunit;

namespace Vortex.Tests
{
	public class InputTests
	{
		/// <summary>
		/// The window is placed manually at the screen origin with a fixed 200×200 client area, so
		/// the coordinates given to XInput.Move fall at known positions in it.
		/// </summary>
		private static Form ShowWindow()
		{
			var form = new Form { ClientSize = new Size(200, 200), StartPosition = FormStartPosition.Manual, Location = Point.Empty };
			form.Show();
			form.Activate();
			XInput.Pump();
			return form;
		}

		[Fact]
		public void KeyboardReportsKeyMessagesAndKeyStates()
		{
			using (Form form = ShowWindow())
			{
				var keyboard = new KeyboardListener();
				var events = new List<string>();
				keyboard.KeyDown += key => events.Add("down " + key);
				keyboard.KeyUp += key => events.Add("up " + key);
				keyboard.EnterChar += c => events.Add("char " + c);
				// Removing the filter in finally keeps a failed assert from leaving the listener
				// attached for later tests.
				Application.AddMessageFilter(keyboard);
				try
				{
					XInput.Key("a", true);
					// IsPressed is true only on the first Update after the key goes down, and the
					// second Update, 50 ms later, clears it.
					keyboard.Update();
					Assert.True(keyboard.IsDown(Key.A) && keyboard.IsPressed(Key.A));
					Thread.Sleep(50);
					keyboard.Update();
					Assert.True(keyboard.IsDown(Key.A) && !keyboard.IsPressed(Key.A));
					// The key has been held at least for the 50 ms sleep, hence the 0.04 lower
					// bound.
					Assert.InRange(keyboard.GetKeyDownTime(Key.A), 0.04f, 5f);

					XInput.Key("a", false);
					keyboard.Update();
					Assert.True(keyboard.IsReleased(Key.A));
					// After release, the down time becomes the UNPRESSED_DURATION constant.
					Assert.Equal(KeyboardListener.UNPRESSED_DURATION, keyboard.GetKeyDownTime(Key.A));
					// The character event comes between the key down and the key up.
					Assert.Equal(new[] { "down A", "char a", "up A" }, events);

					// Extended keys have their own codes: the right Control and the arrows.
					XInput.Key("Control_R", true);
					XInput.Key("Left", true);
					keyboard.Update();
					Assert.True(keyboard.IsDown(Key.RightControl) && !keyboard.IsDown(Key.LeftControl));
					// Both keys went down before the same Update, so the combination counts as
					// pressed.
					Assert.True(keyboard.IsPressedCombination(Key.RightControl, Key.Left));
					XInput.Key("Left", false);
					XInput.Key("Control_R", false);
					keyboard.Update();
					Assert.False(keyboard.IsDown(Key.RightControl));
				}
				finally
				{
					Application.RemoveMessageFilter(keyboard);
				}
			}
		}

		[Fact]
		public void MouseReportsMovesButtonsClicksAndWheel()
		{
			using (Form form = ShowWindow())
			{
				// The listener is bound to the form's handle, which is what IsOverWindow is
				// checked against below.
				var mouse = new MouseListener(form.Handle);
				var events = new List<string>();
				var moves = new List<string>();
				// Each move is recorded as "previousX,previousY>x,y".
				mouse.Move += info => moves.Add(info.PreviousLocation.X + "," + info.PreviousLocation.Y + ">" + info.Location.X + "," + info.Location.Y);
				mouse.ButtonDown += info => events.Add("down " + info.Button);
				mouse.ButtonUp += info => events.Add("up " + info.Button);
				mouse.Click += info => events.Add("click " + info.Button);
				mouse.DoubleClick += info => events.Add("double " + info.Button);
				mouse.Wheel += info => events.Add("wheel " + info.WheelDelta);
				Application.AddMessageFilter(mouse);
				try
				{
					XInput.Move(form, 50, 60);
					XInput.Move(form, 70, 60);
					Assert.Equal(new Point(70, 60), mouse.Location);
					Assert.Contains("50,60>70,60", moves);

					// Per the asserts, button 3 is the right button, 1 the left, and 4 and 5 are
					// wheel steps of +1 and -1.
					XInput.Button(3, true);
					Assert.True(mouse.IsRightDown);
					XInput.Button(3, false);
					Assert.False(mouse.IsRightDown);
					// The click is raised after the up event, not in place of it.
					Assert.Equal(new[] { "down Right", "up Right", "click Right" }, events);

					// A release 8 pixels away from its press is no click.
					events.Clear();
					XInput.Button(1, true);
					XInput.Move(form, 78, 60);
					XInput.Button(1, false);
					Assert.DoesNotContain("click Left", events);
					Assert.Contains("up Left", events);

					// The second press of a double click raises it, and its release is no click.
					XInput.Move(form, 90, 90);
					events.Clear();
					XInput.Button(1, true);
					XInput.Button(1, false);
					XInput.Button(1, true);
					XInput.Button(1, false);
					Assert.Equal(new[] { "down Left", "up Left", "click Left", "down Left", "double Left", "up Left" }, events);

					events.Clear();
					XInput.Button(4, true);
					XInput.Button(4, false);
					XInput.Button(5, true);
					XInput.Button(5, false);
					Assert.Equal(new[] { "wheel 1", "wheel -1" }, events);
					// After one step up and one step down, the wheel value is 0.
					Assert.Equal(0, mouse.WheelValue);
					Assert.True(mouse.IsOverWindow);
				}
				finally
				{
					Application.RemoveMessageFilter(mouse);
				}
			}
		}
	}
}
