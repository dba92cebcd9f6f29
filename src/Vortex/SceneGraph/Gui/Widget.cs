using Vortex.Drawing;

namespace Vortex.SceneGraph.Gui
{
	/// <summary>
	/// Base class for all graph user interface elements
	/// </summary>
	/// <remarks>
	/// Widget layer is built on top of pure graph layer. It adds facility for determing layout
	/// of widgets as well as size-to-content and event bubbling logic.
	/// </remarks>
	public abstract class Widget : Element
	{
		/// <summary>
		/// Widget location in space
		/// </summary>
		/// <remarks>
		/// Determines coordinates of top-left corner of this element.
		/// </remarks>
		public override Vector2 Location
		{
			get { return base.Location; }
			set
			{
				base.Location = value;
				// A parent that arranges its children automatically is told, so it can arrange its
				// widgets again.
				WidgetExtentChanged();
			}
		}
		
		/// <summary>
		/// Widget size
		/// </summary>
		public Vector2 Size
		{
			get { return _size; }
			set
			{
				_size = value;
				// The origin always follows the size, e.g. a size of 100 by 40 puts the origin at
				// (50, 20).
				base.Origin = value.Half;
				WidgetExtentChanged();
			}
		}

		/// <summary>
		/// Specifies offset that is applied to origin of coordinate system.
		/// </summary>
		/// <remarks>
		/// This property is translated to base class property and should not be used directly.
		/// Origin of widget is always half of its size.
		/// </remarks>
		public override Vector2 Origin
		{
			get { return base.Origin; }
			// Setting the origin directly would break the rule that it equals half the size, so
			// the setter always throws.
			set { throw new System.NotImplementedException("Widget doesn't implement Origin property. Origin of widget is always half of size."); }
		}

		/// <summary>
		/// Bounds of the widget
		/// </summary>
		public Rect Bounds
		{
			get { return Rect.FromBox(Location, Size); }
			set
			{
				// Base members are set directly so that the parent is notified only once, after
				// all values are updated.
				base.Location = value.LeftTop;
				_size = value.Size;
				base.Origin = _size.Half;
				WidgetExtentChanged();
			}
		}

		/// <summary>
		/// Widget margins
		/// </summary>
		public Rect Margin
		{
			get { return _margin; }
			set
			{
				_margin = value;
				WidgetExtentChanged();
			}
		}

		/// <summary>
		/// Bounds with margins
		/// </summary>
		public Rect OuterBounds
		{
			get { return this.Bounds.Inflate(Margin); }
		}

		/// <summary>
		/// Spatial bounds of this element
		/// </summary>
		public override Rect ElementBounds
		{
			get
			{
				// These bounds are local to the widget and start at zero; Bounds gives the
				// position in the parent.
				return new Rect(Vector2.Zero, Size);
			}
		}

		/// <summary>
		/// Sets rectangle bounds without causing wiget extent changed message
		/// </summary>
		/// <param name="widgetBounds">New bounds for the widget</param>
		public void SetBoundsWithoutRearrangement(Rect widgetBounds)
		{
			// The parent is not notified here, so a container can place its widgets while
			// arranging them without arranging again.
			_size = widgetBounds.Size;
			base.Location = widgetBounds.LeftTop;
			base.Origin = _size.Half;
		}

		/// <summary>
		/// Notifies parent element or object about widget extent change
		/// </summary>
		protected void WidgetExtentChanged()
		{
			if (Parent is IAutoContainer)
			{
				(Parent as IAutoContainer).RearrangeWidgets();
			}
		}
		
		/// <summary>
		/// Notifies synchronous ancestor about addition of element to graph
		/// </summary>
		protected override void ElementIsAddedToGraph()
		{
			// The base class runs first so that the parent is linked before it is told to
			// rearrange.
			base.ElementIsAddedToGraph();
			this.WidgetExtentChanged();
		}

		/// <summary>
		/// Notifies synchronous ancestor about removal of element from graph
		/// </summary>
		protected override void ElementIsRemovedFromGraph()
		{
			// The parent is notified while it is still linked, before the base class detaches the
			// element.
			this.WidgetExtentChanged();
			base.ElementIsRemovedFromGraph();
		}

		/// <summary>
		/// Draws content element
		/// </summary>
		/// <param name="canvas">Canvas to draw onto</param>
		protected override void Draw(Canvas2D canvas)
		{
			canvas.DrawRect(ElementBounds, ColorU.Red);
		}

		/// <summary>
		/// Draws background of a widget
		/// </summary>
		/// <param name="canvas">Canvas to draw with</param>
		/// <param name="region">Region of space in coordinate system of currently active frame to draw in</param>
		protected virtual void DrawBackground(Canvas2D canvas, Rect region)
		{
			StyleDrawer.DrawBackground(canvas, Style, region);
		}

		/// <summary>
		/// Draws foreground of a widget
		/// </summary>
		/// <param name="canvas">Canvas to draw with</param>
		/// <param name="region">Region of space in coordinate system of currently active frame to draw background in</param>
		protected virtual void DrawForeground(Canvas2D canvas, Rect region)
		{
			StyleDrawer.DrawForeground(canvas, Style, region);
		}

		/// <summary>
		/// Draws text of a widget
		/// </summary>
		/// <param name="canvas">Canvas to draw with</param>
		/// <param name="region">Region of space in coordinate system of currently active frame to draw background in</param>
		/// <param name="text">Text to draw</param>
		protected virtual void DrawText(Canvas2D canvas, Rect region, string text)
		{
			StyleDrawer.DrawText(canvas, Style, region, text);
		}

		private Vector2 _size;
		private Rect _margin;
	}
}
