using System;
using Vortex.Drawing;

namespace Vortex.SceneGraph.Gui
{
	/// <summary>
	/// Element that displays static text
	/// </summary>
	public class Label : Widget, ITextAwareElement
	{
		/// <summary>
		/// Text displayed by this label
		/// </summary>
		/// <remarks>
		/// If argument is null, ArgumentNullException is thrown.
		/// </remarks>
		public virtual String Text
		{
			get { return _text; }
			set
			{
				// Text is never null, so an empty string stands for no text.
				if (null == value)
				{
					throw new ArgumentNullException("Text");
				}
				// The event is raised only when the text actually changes; setting the same text
				// again does nothing.
				if (_text != value)
				{
					_text = value;
					if (!Object.ReferenceEquals(null, OnChangeText))
					{
						OnChangeText(this);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when text of the label changes.
		/// </summary>
		public event GraphEventHandler OnChangeText;

		/// <summary>
		/// Draws text label
		/// </summary>
		/// <param name="canvas">Canvas for drawing</param>
		protected override void Draw(Canvas2D canvas)
		{
			if (!String.IsNullOrEmpty(Text))
			{
				DrawText(canvas, ElementBounds, Text);
			}
		}

		private String _text = "";
	}
}
