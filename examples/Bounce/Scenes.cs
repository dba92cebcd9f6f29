using Vortex.Debugging;
using Vortex.Drawing;
using Vortex.SceneGraph;
using Vortex.SceneGraph.Gui;

namespace Bounce
{
	/// <summary>
	/// The menu over the court, loaded from scenes\Menu: the ball's speed, a pause box, the
	/// player's name and a way to the About scene.
	/// </summary>
	public class MenuScene : Scene
	{
		private BounceGame _game;

		[ElementRef("speed")]
		private ProgressBar _speedBar;

		[ResourceRef("ball")]
		private Sprite _ball;

		// Bound by their layout ids.
		private Checkbox paused;
		private TextInput playerName;

		public MenuScene(BounceGame game)
		{
			_game = game;
			Log.Info("Menu scene ready: ball sprite {0}x{1}, pause box '{2}'", _ball.Size.X, _ball.Size.Y, paused.Text);
		}

		public bool IsPaused
		{
			get { return paused.IsChecked; }
		}

		public override void Update(float timeDelta)
		{
			base.Update(timeDelta);
			_speedBar.Value = (int)_game.Speed;
		}

		private void OnGreetClick(Element sender, MouseEventInfo eventInfo)
		{
			Log.Info("Hello, {0}!", playerName.Text);
		}

		private void OnAboutClick(Element sender, MouseEventInfo eventInfo)
		{
			Log.Info("About clicked: switching scenes");
			_game.Screens.PushScene(new AboutScene(_game), SceneSwitchEffects.Fade, 0.5f);
		}
	}

	/// <summary>
	/// A scene about the game, loaded from scenes\About; Back returns to the menu.
	/// </summary>
	public class AboutScene : Scene
	{
		private BounceGame _game;

		public AboutScene(BounceGame game)
		{
			_game = game;
		}

		private void OnBackClick(Element sender, MouseEventInfo eventInfo)
		{
			Log.Info("Back clicked: returning to the menu");
			_game.Screens.PopScene(SceneSwitchEffects.SlideRight, 0.5f);
		}
	}
}
