using System;
using Vortex.Drawing;

namespace Vortex.SceneGraph
{
	/// <summary>
	/// Represents element that can draw text on the screen
	/// </summary>
	public class TextElement : ContentElement, ITextAwareElement
	{
		/// <summary>
		/// Constructs element
		/// </summary>
		public TextElement()
		{
			_font = SpriteFont.Default;
		}

		/// <summary>
		/// Text to display
		/// </summary>
		public virtual String Text
		{
			get { return _text; }
			set
			{
				_text = value;
				// Changing the text resets the cached region until the next Draw measures it
				// again.
				_textRenderRegion = Rect.Empty;
			}
		}

		/// <summary>
		/// Font that is used for rendering of text
		/// </summary>
		public SpriteFont Font
		{
			get { return _font; }
			set
			{
				_font = value;
				// The cached region depends on the font, so it is reset along with it.
				_textRenderRegion = Rect.Empty;
			}
		}

		/// <summary>
		/// Text layout
		/// </summary>
		public TextLayout Layout
		{
			get { return _layout; }
			set { _layout = value; }
		}

		/// <summary>
		/// Rendering region of text
		/// </summary>
		public override Rect ElementBounds
		{
			// This region is only filled in by Draw; before the first draw, or after Text or Font
			// change, it is empty.
			get { return _textRenderRegion; }
		}

		/// <summary>
		/// Draws text element with specified canvas
		/// </summary>
		/// <param name="canvas">Canvas that is used for drawing</param>
		protected override void Draw(Canvas2D canvas)
		{
			// A null font falls back to the default font for measuring and drawing.
			SpriteFont font = Font ?? SpriteFont.Default;
			if (!String.IsNullOrEmpty(Text))
			{
				Vector2 textMetrics = Canvas2D.MeasureText(font, Text);
				// calculate positioning offset
				Vector2 textOffset = Vector2.Zero;
				TextLayout layout = Layout;
				// When this alignment flag is set, the text is shifted left by its full width, or
				// by half its width when the right-to-left flag is also set.
				if ((layout & TextLayout.ALIGN_X) == TextLayout.ALIGN_X)
				{
					textOffset.X = -textMetrics.X * ((layout & TextLayout.DIR_RIGHT_TO_LEFT) == TextLayout.DIR_RIGHT_TO_LEFT ? 0.5f : 1);
				}
				if ((layout & TextLayout.ALIGN_Y) == TextLayout.ALIGN_Y)
				{
					textOffset.Y = -textMetrics.Y * ((layout & TextLayout.DIR_BOTTOM_TO_TOP) == TextLayout.DIR_BOTTOM_TO_TOP ? 0.5f : 1);
				}

				// The offset is floored so that text starts on whole pixels.
				_textRenderRegion = Rect.FromBox(textOffset.Floored, textMetrics);
				// The scope restores the canvas state when it is disposed, so blending only
				// applies to this text.
				using (StateScope state = canvas <= Blending)
				{
					canvas.DrawTextLayout(font, _textRenderRegion, Text, layout, ContentColor);
				}
			}
		}

		/// <summary>
		/// Actual value of the text
		/// </summary>
		private String _text;

		/// <summary>
		/// Font that is used for rendering of text in this graph element
		/// </summary>
		private SpriteFont _font;

		/// <summary>
		/// Layout of text
		/// </summary>
		private TextLayout _layout;

		/// <summary>
		/// Text rendering region calculated during drawing of this element
		/// </summary>
		private Rect _textRenderRegion;
	}
}
