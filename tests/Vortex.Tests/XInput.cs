using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Vortex.Tests
{
	/// <summary>
	/// Sends real key and pointer input to the X server (Xvfb) through its XTEST extension, and
	/// pumps the window messages that Windows Forms makes of it.
	/// </summary>
	public static class XInput
	{
		[DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
		[DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
		[DllImport("libX11.so.6")] private static extern IntPtr XStringToKeysym(string name);
		[DllImport("libXtst.so.6")] private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, ulong delay);
		[DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
		[DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);

		private static readonly IntPtr Display = XOpenDisplay(IntPtr.Zero);

		/// <summary>Presses or releases a key named by its X keysym ("a", "Left", "Control_R").</summary>
		public static void Key(string keysym, bool press)
		{
			XTestFakeKeyEvent(Display, XKeysymToKeycode(Display, XStringToKeysym(keysym)), press, 0);
			Pump();
		}

		/// <summary>Moves the pointer to a point of a window's client area.</summary>
		public static void Move(Control window, int x, int y)
		{
			Point screen = window.PointToScreen(new Point(x, y));
			XTestFakeMotionEvent(Display, -1, screen.X, screen.Y, 0);
			Pump();
		}

		/// <summary>Presses or releases a pointer button: 1 left, 2 middle, 3 right, 4 and 5 the wheel.</summary>
		public static void Button(uint button, bool press)
		{
			XTestFakeButtonEvent(Display, button, press, 0);
			Pump();
		}

		/// <summary>Handles the window messages that arrive within a short while.</summary>
		public static void Pump()
		{
			XFlush(Display);
			for (int n = 0; n < 15; n++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}
	}
}
