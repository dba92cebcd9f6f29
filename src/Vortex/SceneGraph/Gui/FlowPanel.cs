/*
 * Lays child widgets out in rows, filling each row left to right until the next widget would
 * exceed the panel width or the per-row cap. Rows are then stacked downward, with alignment
 * offsets taken from the layout flags. RearrangeWidgets drives the process: it calls ExtractRow
 * repeatedly, each call moving leading widgets from a working list into a PanelRow, and then
 * positions every row. Only the Spacing setter triggers a rearrangement; RowSpacing,
 * WidgetSpacing, Layout and MaxWidgetsPerRow apply at the next RearrangeWidgets call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vortex.Drawing;

namespace Vortex.SceneGraph.Gui
{
    public class FlowPanel : Widget, IAutoContainer
    {
        /// <summary>
        /// Collects one row's widgets, tracking their summed outer width and the tallest outer
        /// height.
        /// </summary>
        class PanelRow
        {
            float _cleanWidth = 0;
            float _spacing;
            float _height = 0;
            List<Widget> _widgets = new List<Widget>();

            public PanelRow(float spacing)
            {
                _spacing = spacing;
            }

            public float Spacing { get { return _spacing; } }

            /// <summary>
            /// Row width without spacing
            /// </summary>
            public float CleanWidth { get { return _cleanWidth; } }

            /// <summary>
            /// Row width with respect to spacing
            /// </summary>
            public float Width 
            {
                get
                {
                    // Spacing goes only between widgets: outer widths 20, 30 and 10 with spacing 5
                    // give 60 + 2 * 5 = 70.
                    float spaceWidth = _widgets.Count == 0 ? 0 : (_widgets.Count - 1) * _spacing;
                    return CleanWidth + spaceWidth;
                }
            }

            public float Height { get { return _height; } }


            public int WidgetCount { get { return _widgets.Count; } }

            public void Add(Widget widget)
            {
                _widgets.Add(widget);
                var bounds = widget.OuterBounds;
                _cleanWidth += bounds.Width;
                _height = Math.Max(_height, bounds.Height);
            }

            public IEnumerable<Widget> Widgets
            {
                get { return _widgets; }
            }
        }

        Vector2 _spacing;
        PanelLayout _layout;
        /// <summary>
        /// Zero means no limit on widgets per row.
        /// </summary>
        int _maxWidgetsPerRow = 0;

        public Vector2 Spacing
        {
            get { return _spacing; }
            set
            {
                _spacing = value;
                RearrangeWidgets();
            }
        }

        public float RowSpacing
        {
            get { return _spacing.Y; }
            set { _spacing.Y = value; }
        }

        public float WidgetSpacing
        {
            get { return _spacing.X; }
            set { _spacing.X = value; }
        }


        public PanelLayout Layout
        {
            get { return _layout; }
            set { _layout = value; }
        }

        public int MaxWidgetsPerRow
        {
            get { return _maxWidgetsPerRow; }
            set
            {
                if (value < 0)
                    throw new ArgumentException("Number of widgets per row should be not less than zero", "MaxWidgetsInRow");
                _maxWidgetsPerRow = value;
            }
        }

        protected override void Draw(Canvas2D canvas)
        {
            DrawBackground(canvas, ElementBounds);
        }

        public void RearrangeWidgets()
        {
            List<Widget> widgets = new List<Widget>(GetChildren<Widget>());
            if (widgets.Count > 0)
            {
                float totalHeight = 0.0f;
                PanelRow row = null;
                List<PanelRow> rows = new List<PanelRow>();
                while ((row = ExtractRow(widgets, Size.X, Spacing.X)) != null)
                {
                    totalHeight += row.Height;
                    rows.Add(row);
                }
                // Row spacing sits only between rows, so three rows add two gaps.
                totalHeight += (rows.Count - 1) * Spacing.Y;

                // Rearrange each row!
                Rect bounds = ElementBounds;
                Vector2 delta = bounds.LeftTop;

                if ((_layout & PanelLayout.VCenter_Left) == PanelLayout.VCenter_Left)
                {
                    // Vertical-middle alignment
                    delta.Y += (bounds.Height - totalHeight) * (((_layout & PanelLayout.Top) == PanelLayout.Top) ? 0.5f : 1.0f);
                }

                foreach (var testRow in rows)
                {
                    delta.X = bounds.Left;
                    if ((_layout & PanelLayout.Left_Center) == PanelLayout.Left_Center)
                    {
                        // Horizontal-center alignment!
                        delta.X += (bounds.Width - testRow.Width) * (((_layout & PanelLayout.Left) == PanelLayout.Left) ? 0.5f : 1.0f);
                    }

                    foreach (var widget in testRow.Widgets)
                    {
                        // Each widget is placed at the cursor plus its own left-top margin. The
                        // cursor then advances by the widget's outer width plus the widget
                        // spacing.
                        widget.SetBoundsWithoutRearrangement(Rect.FromBox(delta + widget.Margin.LeftTop, widget.Size));
                        delta.X += widget.OuterBounds.Width + testRow.Spacing;
                    }

                    delta.Y += testRow.Height + _spacing.Y;
                }
            }
        }

        PanelRow ExtractRow(List<Widget> widgets, float maxWidth, float spacing)
        {
            PanelRow panelRow = new PanelRow(spacing);
            Rect outBounds;
            foreach (var widget in widgets)
            {
                outBounds = widget.OuterBounds;
                // A row always takes its first widget, even one wider than maxWidth, so every call
                // consumes at least one widget and the loop in RearrangeWidgets ends. A later
                // widget joins only if maxWidth >= row width + spacing + its width. With maxWidth
                // 100, spacing 5 and a row 70 wide, a 25-wide widget joins and a 26-wide one
                // starts the next row.
                if ((_maxWidgetsPerRow == 0 || panelRow.WidgetCount < _maxWidgetsPerRow) &&
                    (panelRow.WidgetCount == 0 || (maxWidth >= panelRow.Width + spacing + outBounds.Width )))
                {
                    panelRow.Add(widget);
                }
                else
                {
                    break;
                }
            }
            if (panelRow.WidgetCount > 0)
            {
                // The loop stops at the first widget that doesn't fit, so the row holds exactly
                // the leading widgets of the list.
                widgets.RemoveRange(0, panelRow.WidgetCount);
                return panelRow;
            }
            else
            {
                return null;
            }
        }
    }
}
