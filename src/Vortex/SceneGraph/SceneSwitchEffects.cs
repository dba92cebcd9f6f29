/*
 * Ready-made scene switch effects: one fade and four slides, each slide built from a unit axis
 * vector or its negation.
 */
using Vortex.SceneGraph.Effects;
using Vortex.Drawing;

namespace Vortex.SceneGraph
{
	public static class SceneSwitchEffects
	{
		/// <summary>
		/// Static readonly, so every use of a given field shares one instance.
		/// </summary>
		public static readonly ISceneSwitchEffect Fade = new FadeSceneSwitchEffect();
		public static readonly ISceneSwitchEffect SlideLeft = new SlideSceneSwitchEffect(Vector2.UnitX);
		public static readonly ISceneSwitchEffect SlideRight = new SlideSceneSwitchEffect(Vector2.UnitX.Negative);
		public static readonly ISceneSwitchEffect SlideDown = new SlideSceneSwitchEffect(Vector2.UnitY);
		public static readonly ISceneSwitchEffect SlideUp = new SlideSceneSwitchEffect(Vector2.UnitY.Negative);
	}
}
