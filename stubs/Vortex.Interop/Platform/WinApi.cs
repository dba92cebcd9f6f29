// Stand-in: part of the stand-in for Direct3D 9, D3DX, DirectInput 8 and Win32 (see README.md).
// The Win32 calls work through Windows Forms; message parameters are decoded as Win32 packs them.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Vortex.Interop.Platform
{
    /// <summary>
    /// Window messages (WM_*) with their Win32 numbers.
    /// </summary>
    public enum WM
    {
        KEYDOWN = 0x0100,
        KEYUP = 0x0101,
        CHAR = 0x0102,
        MOUSEMOVE = 0x0200,
        LBUTTONDOWN = 0x0201,
        LBUTTONUP = 0x0202,
        LBUTTONDBLCLK = 0x0203,
        RBUTTONDOWN = 0x0204,
        RBUTTONUP = 0x0205,
        RBUTTONDBLCLK = 0x0206,
        MBUTTONDOWN = 0x0207,
        MBUTTONUP = 0x0208,
        MBUTTONDBLCLK = 0x0209
    }

    /// <summary>
    /// Results of a window hit test (HT*).
    /// </summary>
    public enum HitTestResult
    {
        HTNOWHERE = 0,
        HTCLIENT = 1
    }

    public static class WinApi
    {
        public const int WM_MOUSEWHEEL = 0x020A;
        public const int WHEEL_DELTA_BASE = 120;

        /// <summary>
        /// Gets the client area of a window.
        /// </summary>
        public static Rectangle GetWindowClientRect(IntPtr window)
        {
            Control control = Control.FromHandle(window);
            return null == control ? Rectangle.Empty : control.ClientRectangle;
        }

        /// <summary>
        /// Turns a point in a window's client area into a screen point.
        /// </summary>
        public static Point ClientToScreen(IntPtr window, Point point)
        {
            Control control = Control.FromHandle(window);
            return null == control ? point : control.PointToScreen(point);
        }

        /// <summary>
        /// Tells whether the cursor is over the window's client area.
        /// </summary>
        public static HitTestResult TestWindowPoint(IntPtr window)
        {
            Control control = Control.FromHandle(window);
            return null != control && control.RectangleToScreen(control.ClientRectangle).Contains(Cursor.Position)
                ? HitTestResult.HTCLIENT
                : HitTestResult.HTNOWHERE;
        }

        /// <summary>
        /// The x coordinate of a mouse message's lParam (its signed low word).
        /// </summary>
        public static int GetXParam(int lParam)
        {
            return (short)(lParam & 0xFFFF);
        }

        /// <summary>
        /// The y coordinate of a mouse message's lParam (its signed high word).
        /// </summary>
        public static int GetYParam(int lParam)
        {
            return (short)((lParam >> 16) & 0xFFFF);
        }

        /// <summary>
        /// The wheel rotation of a wheel message's wParam (its signed high word).
        /// </summary>
        public static int GetWheelDeltaParam(int wParam)
        {
            return (short)((wParam >> 16) & 0xFFFF);
        }

        /// <summary>
        /// The key and button states (MK_*) of a mouse message's wParam (its low word).
        /// </summary>
        public static int GetKeyStateParam(int wParam)
        {
            return wParam & 0xFFFF;
        }
    }
}
