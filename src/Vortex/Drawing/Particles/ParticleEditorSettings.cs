/*
 * Public fields with defaults hold the particle editor's display choices.
 */
using System.Xml.Serialization;

namespace Vortex.Drawing.Particles
{
	public class ParticleEditorSettings
	{
		public int SpriteIndex = 0;
		public ColorU BackgroundColor = ColorU.Black;
		public int BlendingMode = 1;
	}
}
