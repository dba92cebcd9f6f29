/*
 * Wraps a Windows Forms form as a game window, keeping size, fullscreen and vertical-sync settings
 * in fields and setting resetRequired when they change. Setters for fullscreen and vertical sync
 * only record the change; OnReset applies the border style and client size through Update and then
 * clears the flag. Activation events track focus in active, and cursorHidden pairs cursor hide and
 * show calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Vortex
{
	public sealed class GameWindow
	{
		Form         form;
		Size         size;
		bool         fullscreen;
		bool         verticalSync;
		bool         resetRequired;
		bool         cursorHidden;
		bool         active;

		/// <summary>
		/// Either side below 1 throws, e.g. 0x600; a valid size is applied to the form at once and
		/// still flags a reset.
		/// </summary>
		void Resize( Size newSize )
		{
			if( newSize.Width >= 1 && newSize.Height >= 1 )
			{
				size = newSize;
				form.ClientSize = newSize;
				resetRequired = true;
			}
			else
			{
				throw new ArgumentException( "Game window size should not be less than 1", "size" );
			}
		}

		internal GameWindow()
		{
			form = new GameForm();

			form.Deactivate += ( sender, args ) => active = false;
			form.Activated += ( sender, args ) => active = true;
		}

		internal Form Form
		{
			get { return form; }
		}

		internal bool IsResetRequired
		{
			get { return resetRequired; }
			set { resetRequired = value; }
		}

		internal void Update()
		{
			// Fullscreen drops the border; windowed mode uses a fixed border without a maximize
			// box, so the user cannot resize it.
			if( fullscreen )
			{
				form.FormBorderStyle = FormBorderStyle.None;
			}
			else
			{
				form.FormBorderStyle = FormBorderStyle.FixedSingle;
				form.MaximizeBox = false;
				form.ShowIcon = false;
			}

			form.ClientSize = size;

			form.Show();
			form.Update();
		}

		internal void OnReset()
		{
			Update();

			resetRequired = false;
		}

		internal void Destroy()
		{
			form.Dispose();
		}

		public IntPtr Handle
		{
			get { return form.Handle; }
		}

		public string Title
		{
			get { return form.Text; }
			set { form.Text = value; }
		}

		public Point Location
		{
			get { return form.Location; }
			set { form.Location = value; }
		}

		public Size Size
		{
			get { return size; }
			set
			{
				// An equal size skips Resize, so no reset is flagged.
				if( !value.Equals( size ) )
				{
					Resize( value );
				}
			}
		}

		public bool Fullscreen
		{
			get { return fullscreen; }
			set
			{
				if( fullscreen != value )
				{
					fullscreen = value;
					resetRequired = true;
				}
			}
		}

		public bool VerticalSync
		{
			get { return verticalSync; }
			set
			{
				if( verticalSync != value )
				{
					verticalSync = value;
					resetRequired = true;
				}
			}
		}

		public void LocateAtDesktopCenter()
		{
			var screen = Screen.FromControl( form );

			Rectangle area = screen.WorkingArea;
			Size areaSize = area.Size;

			// Centers by the form's outer size: a 1920-wide area at X 0 with an 800-wide form
			// gives X 560.
			Location = new Point(
				area.X + ( areaSize.Width  - form.Width  ) / 2,
				area.Y + ( areaSize.Height - form.Height ) / 2
			);
		}

		internal void HideCursor()
		{
			if( !cursorHidden )
			{
				Cursor.Hide();
				cursorHidden = true;
			}
		}

		internal void ShowCursor()
		{
			// Only a hidden cursor is shown, so the Windows count stays balanced.
			if( cursorHidden )
			{
				Cursor.Show();
				cursorHidden = false;
			}
		}

		private class GameForm : Form
		{
			public GameForm()
			{
				// All painting goes through the form's own paint handling in WM_PAINT, and
				// resizing does not force a redraw.
				SetStyle( ControlStyles.AllPaintingInWmPaint, true );
				SetStyle( ControlStyles.UserPaint, true );
				SetStyle( ControlStyles.ResizeRedraw, false );
			}
		}
	}
}
