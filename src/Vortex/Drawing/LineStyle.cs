namespace Vortex.Drawing
{
	/// <summary>
	/// A stroke pattern and a width for drawing lines.
	/// </summary>
	public class LineStyle
	{
		public LineStyle(LineStroke stroke, float width)
		{
			Stroke = stroke;
			Width = width;
		}

		public LineStroke Stroke { get; set; }

		public float Width { get; set; }
	}

	/// <summary>
	/// A line's pattern: a sprite whose rows run across the line and whose columns repeat along it.
	/// The built-in strokes are cut from the engine's stroke texture when the device starts.
	/// </summary>
	public class LineStroke
	{
		public static LineStroke Solid;
		public static LineStroke Dual;
		public static LineStroke Smooth;
		public static LineStroke TinyDashed;
		public static LineStroke Dashed;
		public static LineStroke CombinedDashed;
		public static LineStroke DotDashed;
		public static LineStroke Dotted;

		public LineStroke(ISpriteSource patternProvider)
		{
			if (null == patternProvider) throw new System.ArgumentNullException("patternProvider");
			PatternProvider = patternProvider;
		}

		public ISpriteSource PatternProvider { get; private set; }
	}
}
