using System;
using Vortex.Drawing;

namespace Vortex.SceneGraph
{
	/// <summary>
	/// Represents content element (i.e. element that defines the way how it's rendered in the graph)
	/// </summary>
	public abstract class ContentElement : Element
	{
		/// <summary>
		/// Creates ContentElement
		/// </summary>
		protected ContentElement()
		{
			// The default colour and full opacity are set again here on top of the field
			// initialisers.
			Color = ColorU.Blank;
			Opacity = 1;
		}

		/// <summary>
		/// Content blending mode
		/// </summary>
		public virtual Blending Blending
		{
			get { return _blending; }
			set { _blending = value; }
		}

		/// <summary>
		/// Color of content
		/// </summary>
		public virtual ColorU Color
		{
			get { return _color; }
			set { _color = value; }
		}

		/// <summary>
		/// Opacity of content of this element (a value from the interval [0.0, 1.0])
		/// </summary>
		public virtual Single Opacity
		{
			get { return _opacity; }
			// The value is clamped, so 1.5 is stored as 1 and -0.2 as 0; callers can rely on the
			// range [0, 1].
			set { _opacity = Math.Min(Math.Max(value, 0.0f), 1.0f); }
		}

		/// <summary>
		/// Gets color with adjusted alpha channel for opacity
		/// </summary>
		protected ColorU ContentColor
		{
			get
			{
				Single opacity = Opacity;
				// At full opacity the colour is returned as is; otherwise alpha is scaled, e.g.
				// opacity 0.5 halves it.
				return opacity < 1 ? Color.MultiplyAlpha(opacity) : Color;
			}
		}
		
		/// <summary>
		/// Blending mode used to draw content of this element
		/// </summary>
		private Blending _blending = Blending.Normal;
		
		/// <summary>
		/// Color value of content of this element
		/// </summary>
		private ColorU _color = ColorU.Blank;
		
		/// <summary>
		/// Opacity value of content of this element
		/// </summary>
		private Single _opacity = 1;
	}
}
