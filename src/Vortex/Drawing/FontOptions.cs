/*
 * Immutable pair of letter and line spacing values, set only through the constructors; the shared
 * Default has both at zero.
 */
namespace Vortex.Drawing
{
    public class FontOptions
    {
		/// <summary>
		/// Font without extra spacing between letters.
		/// </summary>
		public static readonly FontOptions Default = new FontOptions(0.0f, 0.0f);

		private float _letterSpacing;
		private float _lineSpacing;

		public float LetterSpacing
		{
			get { return _letterSpacing; }
		}

		public float LineSpacing
		{
			get { return _lineSpacing; }
		}

		public FontOptions(float letterSpacing, float lineSpacing)
		{
			_letterSpacing = letterSpacing;
			_lineSpacing = lineSpacing;
		}

		/// <summary>
		/// Sets only line spacing; letter spacing stays 0, as in Default.
		/// </summary>
		public FontOptions(float lineSpacing)
			:this(0.0f, lineSpacing)
		{ }
    }
}
