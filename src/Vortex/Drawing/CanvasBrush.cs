namespace Vortex.Drawing
{
	/// <summary>
	/// A pattern texture region that the canvas maps over what it draws (into each vertex's UV2).
	/// Default is null: no brush.
	/// </summary>
	public class CanvasBrush
	{
		public static readonly CanvasBrush Default = null;

		protected BaseTexture _patternTexture;
		protected Rect _region;
		protected Rect _transformedRegion;

		/// <summary>The pattern texture.</summary>
		public BaseTexture Pattern
		{
			get { return _patternTexture; }
		}

		/// <summary>The pattern region in texture pixels.</summary>
		public Rect Region
		{
			get { return _region; }
		}

		/// <summary>The pattern region in texture coordinates.</summary>
		public Rect TransformedRegion
		{
			get { return _transformedRegion; }
		}
	}
}
