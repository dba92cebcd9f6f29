namespace Vortex.Drawing
{
	/// <summary>
	/// How a texture is sampled when drawn.
	/// </summary>
	public class TextureOptions
	{
		/// <summary>
		/// Creates the options of a texture, sampled linearly.
		/// </summary>
		public TextureOptions(BaseTexture texture)
		{
			Filter = TextureFilter.Linear;
		}

		public TextureFilter Filter { get; set; }
	}
}
