using System;
using Vortex.Drawing;

namespace Vortex.SceneGraph.Effects
{
	/// <summary>
	/// Draws the switch from one scene to another at the progress of the player that plays it.
	/// </summary>
	public interface ISceneSwitchEffect
	{
		void Draw(SceneSwitchEffectPlayer context, Canvas2D canvas);
	}

	/// <summary>
	/// Base of the switch effects: <see cref="Context"/> is the player of the switch being drawn.
	/// </summary>
	public abstract class BaseSceneSwitchEffect : ISceneSwitchEffect
	{
		protected SceneSwitchEffectPlayer Context { get; private set; }

		void ISceneSwitchEffect.Draw(SceneSwitchEffectPlayer context, Canvas2D canvas)
		{
			Context = context;
			Draw(canvas);
		}

		public abstract void Draw(Canvas2D canvas);
	}

	/// <summary>
	/// Plays a switch effect over its time, between the target holding the old scene's last frame
	/// and the target the new scene draws into.
	/// </summary>
	public sealed class SceneSwitchEffectPlayer : IDisposable
	{
		private ISceneSwitchEffect _effect;
		private readonly float _timeToSwitch;
		private float _elapsed;
		private BaseTexture _newSceneTarget;
		private BaseTexture _oldSceneTarget;

		public SceneSwitchEffectPlayer(ISceneSwitchEffect effect, float timeToSwitch, BaseTexture newSceneTarget, BaseTexture oldSceneTarget)
		{
			if (null == effect) throw new ArgumentNullException("effect");
			_effect = effect;
			_timeToSwitch = timeToSwitch;
			_newSceneTarget = newSceneTarget;
			_oldSceneTarget = oldSceneTarget;
		}

		/// <summary>
		/// Gets how far the switch has gone, from 0 to 1.
		/// </summary>
		public float Progress
		{
			get { return Math.Min(1f, _elapsed / _timeToSwitch); }
		}

		public Sprite OldSceneSprite
		{
			get { return _oldSceneTarget.ToSprite(); }
		}

		public Sprite NewSceneSprite
		{
			get { return _newSceneTarget.ToSprite(); }
		}

		/// <summary>
		/// Advances the switch.
		/// </summary>
		/// <returns>Whether the switch goes on.</returns>
		public bool Update(float timeDelta)
		{
			_elapsed += timeDelta;
			return _elapsed < _timeToSwitch;
		}

		public void Draw(Canvas2D canvas)
		{
			_effect.Draw(this, canvas);
		}

		/// <summary>
		/// Lets go of the effect and the targets, which the screen manager keeps.
		/// </summary>
		public void Dispose()
		{
			_effect = null;
			_newSceneTarget = null;
			_oldSceneTarget = null;
		}
	}
}
