using System;
using System.Drawing;
using System.Windows.Forms;
using Vortex.Drawing;
using Vortex.Input;
using Vortex.Utils;

namespace Vortex
{
	/// <summary>
	/// Base of a game: it owns the game window, the drawing device on it and the keyboard and mouse
	/// listeners, and runs the game loop until the window closes.
	/// </summary>
	public abstract class Game
	{
		/// <summary>
		/// Client size of a new game window.
		/// </summary>
		private static readonly Size DEFAULT_WINDOW_SIZE = new Size( 800, 600 );

		private static GameCursor _cursor = GameCursor.Default;

		private readonly GameWindow _window;
		private SingleContextDevice _device;
		private KeyboardListener _keyboard;
		private MouseListener _mouse;
		private GameCursor _appliedCursor;
		private bool _running;

		/// <summary>
		/// Creates the game and its window; the window shows when <see cref="Run"/> starts.
		/// </summary>
		protected Game()
		{
			_window = new GameWindow();
			_window.Size = DEFAULT_WINDOW_SIZE;
			_window.Form.FormClosing += OnWindowClosing;
			_window.Form.FormClosed += ( sender, args ) => _running = false;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the cursor over the game window. A cursor with a sprite hides the system
		/// cursor and is drawn at the mouse location on top of each frame.
		/// </summary>
		public static GameCursor Cursor
		{
			get { return _cursor; }
			set { _cursor = value ?? GameCursor.Default; }
		}

		public GameWindow Window
		{
			get { return _window; }
		}

		/// <summary>
		/// Gets the drawing device; it exists while the game runs.
		/// </summary>
		public SingleContextDevice Device
		{
			get { return _device; }
		}

		public KeyboardListener Keyboard
		{
			get { return _keyboard; }
		}

		public MouseListener Mouse
		{
			get { return _mouse; }
		}

		#endregion

		/// <summary>
		/// Raised when the game window is about to close; a handler can cancel the closing.
		/// </summary>
		public event GameClosingHandler Closing;

		/// <summary>
		/// Loads what the game draws: called once the device and the input listeners exist, before
		/// the first frame.
		/// </summary>
		protected virtual void Load()
		{
		}

		/// <summary>
		/// Updates the game.
		/// </summary>
		/// <param name="timeDelta">Seconds since the last update.</param>
		protected abstract void Update( float timeDelta );

		/// <summary>
		/// Draws a frame of the game.
		/// </summary>
		protected abstract void Render( Canvas2D canvas );

		/// <summary>
		/// Shows the window, creates the device and the input listeners, and runs the game loop
		/// until the window closes; then releases them.
		/// </summary>
		public void Run()
		{
			_window.Update();
			Size size = _window.Size;
			_device = new SingleContextDevice( _window.Handle, size.Width, size.Height, _window.Fullscreen, _window.VerticalSync );
			_keyboard = new KeyboardListener();
			_mouse = new MouseListener( _window.Handle );
			Application.AddMessageFilter( _keyboard );
			Application.AddMessageFilter( _mouse );
			// The device was made with the window's settings, so they need no reset.
			_window.IsResetRequired = false;

			try
			{
				Load();
				_running = true;
				PerfTime lastTime = PerfTime.Now;
				while( _running )
				{
					Application.DoEvents();
					if( !_running ) break;

					PerfTime time = PerfTime.Now;
					float timeDelta = (float)( time - lastTime ).Seconds;
					lastTime = time;

					_keyboard.Update();
					Update( timeDelta );

					if( _window.IsResetRequired )
					{
						_window.OnReset();
						_device.Context.Reconfigure( _window.Size.Width, _window.Size.Height, _window.Fullscreen, _window.VerticalSync );
					}

					ApplyCursor();
					if( _running && _device.BeginScene() )
					{
						Canvas2D canvas = _device.Context.Canvas;
						Render( canvas );
						DrawCursor( canvas );
						_device.EndScene();
						_device.Context.Present();
					}
				}
			}
			finally
			{
				Application.RemoveMessageFilter( _keyboard );
				Application.RemoveMessageFilter( _mouse );
				_keyboard.Dispose();
				if( _appliedCursor != null && _appliedCursor.CursorSprite != null ) _window.ShowCursor();
				_device.Dispose();
				_window.Destroy();
			}
		}

		/// <summary>
		/// Closes the game window, which ends the game loop unless a closing handler cancels it.
		/// </summary>
		public void Exit()
		{
			_window.Form.Close();
		}

		private void OnWindowClosing( object sender, FormClosingEventArgs args )
		{
			bool cancel = false;
			if( Closing != null ) Closing( ref cancel );
			args.Cancel = cancel;
		}

		/// <summary>
		/// Puts the current cursor on the window when it has changed.
		/// </summary>
		private void ApplyCursor()
		{
			if( _appliedCursor == _cursor ) return;

			_window.Form.Cursor = _cursor.SystemCursor;
			if( _cursor.CursorSprite != null )
			{
				_window.HideCursor();
			}
			else if( _appliedCursor != null && _appliedCursor.CursorSprite != null )
			{
				_window.ShowCursor();
			}
			_appliedCursor = _cursor;
		}

		private void DrawCursor( Canvas2D canvas )
		{
			if( _cursor.CursorSprite != null && _mouse.IsOverWindow )
			{
				using( canvas < Transform2D.Identity )
				{
					canvas.DrawSprite( new Vector2( _mouse.Location ), _cursor.CursorSprite.ToSprite(), ColorU.White );
				}
			}
		}
	}
}
