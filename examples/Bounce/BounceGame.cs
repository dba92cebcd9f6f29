using System;
using Vortex;
using Vortex.Debugging;
using Vortex.Drawing;
using Vortex.Input;
using Vortex.Resources;
using Vortex.SceneGraph;

namespace Bounce
{
	/// <summary>
	/// A short game on the engine: a ball that the arrow keys push and that bounces off the
	/// window's edges, a few shapes, text in a built-in font, and a cursor of its own, all loaded
	/// through its resource file. Escape
	/// quits; a click right of the menu puts the ball where it was made. A menu of widgets (a
	/// scene of the scene graph) shows the ball's speed and can pause it.
	/// </summary>
	public class BounceGame : Game
	{
		private const float PUSH = 400f;

		private ResourceCollection _resources;
		private ScreenManager _screens;
		private MenuScene _menu;
		private bool _paused;
		private Sprite _ball;
		private SpriteFont _font;
		private Vector2 _position = new Vector2(400, 300);
		private Vector2 _velocity = new Vector2(120, 80);
		private int _frames;
		private int _totalFrames;
		private float _frameTime;

		public BounceGame()
		{
			Window.Title = "Bounce";
			Closing += (ref bool cancel) => Log.Info("Window closing after {0} frames", _totalFrames);
		}

		protected override void Load()
		{
			ResourceCollection.TryLoad("{common}\\resources.xml", out _resources);
			_ball = _resources.Get<Sprite>("ball");
			_font = _resources.Get<SpriteFont>("text");
			Cursor = _resources.Get<GameCursor>("pointer");

			Keyboard.KeyDown += key =>
			{
				Log.Info("Key {0}", key);
				if (key == VirtualKey.Escape) Exit();
			};
			Mouse.Click += info =>
			{
				Log.Info("{0} click at {1}, {2}", info.Button, info.Location.X, info.Location.Y);
				if (info.Location.X > 300) _position = new Vector2(info.Location);
			};
			_screens = new ScreenManager(Device.Context, Mouse, Keyboard);
			_menu = new MenuScene(this);
			_screens.SetScene(_menu);
			Log.Success("Bounce loaded: ball {0}x{1}, font line height {2}", _ball.Size.X, _ball.Size.Y, _font.LineHeight);
		}

		/// <summary>
		/// Gets the screen manager that shows the menu over the court.
		/// </summary>
		public ScreenManager Screens
		{
			get { return _screens; }
		}

		/// <summary>
		/// Gets the ball's speed in pixels a second.
		/// </summary>
		public float Speed
		{
			get { return _velocity.Length(); }
		}

		protected override void Update(float timeDelta)
		{
			_screens.Update(timeDelta);
			if (_menu.IsPaused != _paused)
			{
				_paused = _menu.IsPaused;
				Log.Info(_paused ? "Ball paused" : "Ball moving again");
			}
			// The frame rate counts real time, paused or not.
			_frameTime += timeDelta;
			if (_paused) timeDelta = 0;
			if (Keyboard.IsDown(Key.Left)) _velocity.X -= PUSH * timeDelta;
			if (Keyboard.IsDown(Key.Right)) _velocity.X += PUSH * timeDelta;
			if (Keyboard.IsDown(Key.Up)) _velocity.Y -= PUSH * timeDelta;
			if (Keyboard.IsDown(Key.Down)) _velocity.Y += PUSH * timeDelta;

			_position += _velocity * timeDelta;
			Vector2 half = _ball.Size.Half, size = (Vector2)Window.Size;
			if (_position.X < half.X || _position.X > size.X - half.X) _velocity.X = -_velocity.X;
			if (_position.Y < half.Y || _position.Y > size.Y - half.Y) _velocity.Y = -_velocity.Y;
			_position = new Vector2(Math.Min(Math.Max(_position.X, half.X), size.X - half.X), Math.Min(Math.Max(_position.Y, half.Y), size.Y - half.Y));

			_frames++;
			_totalFrames++;
			if (_frameTime >= 1f)
			{
				Log.Trace("Frame {0}: {1:F0} fps, ball at {2:F0}, {3:F0}", _frames, _frames / Math.Max(_frameTime, 1f), _position.X, _position.Y);
				_frameTime = 0;
				_frames = 0;
			}
		}

		protected override void Render(Canvas2D canvas)
		{
			canvas.Clear(new ColorU(20, 30, 60));
			canvas.DrawFilledRect(20, 20, 120, 40, new ColorU(60, 120, 200));
			canvas.DrawEllipse(160, 20, 80, 40, ColorU.White);
			canvas.DrawLine(0, 80, canvas.Width, 80, new LineStyle(LineStroke.Dashed, 2), ColorU.White);
			canvas.DrawSprite(_position, _ball, ColorU.White);
			canvas.DrawText(_font, new Vector2(20, 100), "Arrows push the ball, a click right of the menu moves it, Escape quits", ColorU.White);
			_screens.Draw(canvas);
		}
	}

	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Log.OpenFile("bounce.log.html", false);
			try
			{
				new BounceGame().Run();
			}
			finally
			{
				Log.CloseFile();
			}
		}
	}
}
