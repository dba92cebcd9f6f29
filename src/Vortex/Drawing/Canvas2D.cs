/*
 * Draws 2D geometry, text and textures onto one drawing target by filling batches that the 2D
 * renderer owns. Each drawing method first calls _renderer.SetCanvas with the texture it needs,
 * then calls AllocateFragment to get raw vertex and index pointers. It writes the vertices in
 * place, usually passing them through the current affine _transform, and writes indices relative
 * to the fragment's BaseIndex. Render-state properties store their values in _states and OR a flag
 * into _stateChanges, which the internal StateChanges property exposes and resets. Text layout
 * shares the static _textLines list filled by BreakTextIntoLines, and styled lines carry a texture
 * stroke position from one segment to the next between BeginStroke and EndStroke.
 */
using System;
using System.Collections.Generic;

using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
    /// <summary>
    /// Interface for 2D graphics drawing
    /// </summary>
    public sealed class Canvas2D : StateScope
    {
   		#region Constants

		/// <summary>
		/// Capacity of the fixed array behind PushTransform and PopTransform. A 65th push with no
		/// pop in between throws instead of growing the stack.
		/// </summary>
		private const int TRANSFORM_STACK_MAX_SIZE = 64;
		/// <summary>
		/// Largest number of points DrawPolyline puts into one fragment. Longer point runs are
		/// split into windows of UInt16.MaxValue / 2 points, so the offsets added to each 16-bit
		/// fragment index stay small.
		/// </summary>
		private const int MAX_ATOMIC_POLYGON_LENGTH = 32768;
		/// <summary>
		/// Number of cells the line-strokes texture is cut into by LoadLineStrokes. Cells 0 to 7
		/// become the eight predefined LineStroke values in a fixed order.
		/// </summary>
		private const int STROKES_IN_TEXTURE = 8;

        /// <summary>
        /// Depth that SetDefaults gives _Z. Every shape that takes the canvas depth writes _Z into
        /// its vertices, so this is the depth used until Z is set.
        /// </summary>
        public const float DEFAULT_Z = 0f;

		#endregion

		#region Fields

        /// <summary>
        /// Buffer reused by PrepareEllipseOffsets. It is reallocated only when its length differs
        /// from the ellipse segment table, so each styled ellipse overwrites the points left by the
        /// one before.
        /// </summary>
        private Vector2[] _preparedEllipseOffsets;
		/// <summary>
		/// Texture shared by all canvases and holding every predefined line stroke. LoadLineStrokes
		/// creates it and FreeLineStrokes disposes it.
		/// </summary>
		private static Texture _lineStrokesTexture;
		
        // Stroke position is used to construct line strokes correctly: when several lines
        // are drawned using the same stroke sequentally this position indicate the starting 
        // position of next line
        private float _strokePosition;
		/// <summary>
		/// Set only between BeginStroke and EndStroke. While it is true, the styled DrawLine keeps
		/// _strokePosition instead of resetting it to 0, so the dash pattern runs on across joined
		/// segments.
		/// </summary>
		private bool _preserveStroke;

        #endregion

		#region Private
		/// <summary>
		/// Device used for the text performance counter and for the direct Clear calls.
		/// </summary>
		private DrawingDevice _device;
		/// <summary>
		/// Surface being drawn on. Its Size sets _size and _region, and its OnCreateSurface event
		/// refreshes them.
		/// </summary>
		private IDrawingTarget _target;
		/// <summary>
		/// Batching renderer. Every drawing method calls SetCanvas on it before asking it for a
		/// fragment.
		/// </summary>
		private Renderer2D _renderer;

		/// <summary>
		/// Cached target size, refreshed only by UpdateCanvasExtent.
		/// </summary>
		private Vector2 _size;
		/// <summary>
		/// Rectangle from (0,0) to _size, kept in step with _size by UpdateCanvasExtent.
		/// </summary>
		private Rect _region;

        /// <summary>
        /// Brush set through the Brush property. When it is non-null, filled rects, sprites, filled
        /// ellipses and tessellated grids take their UV2 coordinates from its TransformedRegion.
        /// </summary>
        private CanvasBrush _currentBrush;
        #endregion

		#region Properties

        /// <summary>
        /// Gets or sets char code that should be displayed use when unable to draw specifed character
        /// </summary>
        public static char MissingCharCode
        {
            get { return _missingCharCode; }
            // The backing field is static, so changing this changes the fallback for every canvas
            // and for the static MeasureText. If the font also lacks this char, a missing
            // character is neither drawn nor measured.
            set { _missingCharCode = value; }
        }

	    #endregion

		#region Text

        /// <summary>
        /// Same as the full overload, using FontOptions.Default.
        /// </summary>
        public void DrawText(SpriteFont font, Vector2 location, string text, ColorU colorTint)
        {
            this.DrawText(font, location, text, FontOptions.Default, colorTint);
        }

        /// <summary>
        /// Moves a pen through the string one char at a time and draws each glyph with the
        /// point-based DrawSprite, so each glyph's origin is applied at the pen. The pen then moves
        /// right by the glyph width plus LetterSpacing. For example, with LineHeight 16 and
        /// LineSpacing 2, the text "a\nb" puts b at (location.X, location.Y + 18).
        /// </summary>
        public void DrawText(SpriteFont font, Vector2 location, string text, FontOptions options, ColorU colorTint)
        {
            if (null == font) throw new ArgumentNullException("font");
            if (null == text) throw new ArgumentNullException("text");

            Vector2 location2 = location;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];

                // A newline returns X to the starting column and moves down by one line pitch;
                // newline chars are not counted as drawn characters.
                if (ch == '\n')
                {
                    // Newline
                    location2 = new Vector2(location.X, location2.Y + font.LineHeight + options.LineSpacing);
                    continue;
                }

                // If the font has no entry for the char, it falls back to MissingCharCode. If that
                // entry is missing too, charInfo is null, nothing is drawn and the pen does not
                // move.
                SpriteCharInfo charInfo = font[ch]
                    ?? font[_missingCharCode];

                if (null != charInfo)
                {
                    DrawSprite(location2, charInfo.Glyph, colorTint);
                    location2.X += charInfo.Size.X + options.LetterSpacing;
                }

                // This counter goes up for every non-newline char, including chars that had no
                // glyph and were not drawn.
                _device.PerfMonitor.AddCounter(Performance.DeviceCounter.TextCharDrawn);
            }
        }

        /// <summary>
        /// Same as the full overload, using FontOptions.Default.
        /// </summary>
        public static Vector2 MeasureText(SpriteFont font, string text)
        {
            return Canvas2D.MeasureText(font, text, FontOptions.Default);
        }

        /// <summary>
        /// Computes the same layout as DrawText without drawing and returns the largest X and Y
        /// reached. X is the widest line including its trailing LetterSpacing, and Y is the bottom
        /// of the last line that drew a glyph. For example, with LineHeight 10, LineSpacing 2,
        /// glyph width 5 and LetterSpacing 1, "ab\nc" gives (12, 22).
        /// </summary>
        public static Vector2 MeasureText(SpriteFont font, string text, FontOptions options)
        {
            if (null == font) throw new ArgumentNullException("font");
            if (null == text) throw new ArgumentNullException("text");
            if (null == options) throw new ArgumentNullException("options");

            if (text.Length == 0)
            {
                // This is specific case. Normally padding should be attached to left and right,
                // but in empty string case there is no left and right chars, so there are no
                // any padding appliance we can take into account
                return Vector2.Zero;
            }

            // Y starts at one full LineHeight so the first line counts its whole height. Each
            // later line adds LineHeight plus LineSpacing.
            Vector2 currentLine = new Vector2(0, font.LineHeight);
            Vector2 outSize = Vector2.Zero;

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];

                // A trailing newline moves currentLine down, but outSize grows only when a glyph
                // follows, so the empty last line adds no height.
                if (ch == '\n')
                {
                    // Newline
                    currentLine.X = 0;
                    currentLine.Y += font.LineHeight + options.LineSpacing;
                    continue;
                }

                SpriteCharInfo charInfo = font[ch] 
                    ?? font[_missingCharCode];

                if (null != charInfo)
                {
                    currentLine.X += charInfo.Size.X + options.LetterSpacing;
                    // Component-wise max: the result can combine the width of an earlier line with
                    // the height of a later one.
                    Vector2.Max(ref currentLine, ref outSize, out outSize);
                }
            }

            return outSize;
        }

        /// <summary>
        /// Same as the full overload, using FontOptions.Default.
        /// </summary>
        public static Rect MeasureTextBounds(SpriteFont font, Vector2 location, string text)
        {
            return Canvas2D.MeasureTextBounds(font, location, text, FontOptions.Default);
        }

        /// <summary>
        /// Returns the box that starts at location and has the size MeasureText gives, so its
        /// bounds depend on the same fallback and spacing rules.
        /// </summary>
        public static Rect MeasureTextBounds(SpriteFont font, Vector2 location, string text, FontOptions options)
        {
            return Rect.FromBox(location, Canvas2D.MeasureText(font, text, options));
        }

        /// <summary>
        /// Same as the full overload, using FontOptions.Default.
        /// </summary>
        public void DrawTextLayout(SpriteFont font, Rect region, string text, TextLayout layout, ColorU colorTint)
        {
            this.DrawTextLayout(font, region, text, layout, FontOptions.Default, colorTint);
        }

        /// <summary>
        /// Wraps the text to region.Width and draws as many whole lines as fit in region.Height,
        /// each line through DrawText. If any single char is wider than the region,
        /// BreakTextIntoLines fails and nothing is drawn. Lines that do not fit vertically are
        /// dropped, not clipped.
        /// </summary>
        public void DrawTextLayout(SpriteFont font, Rect region, string text, TextLayout layout, FontOptions options, ColorU colorTint)
        {
            if (null == font) throw new ArgumentNullException("font");
            if (null == text) throw new ArgumentNullException("text");
            if (null == options) throw new ArgumentNullException("options");

            if (Canvas2D.BreakTextIntoLines(font, text, region.Width, options.LetterSpacing))
            {
                float lineSpacing = font.LineHeight + options.LineSpacing;
                // Only whole line pitches count. For example, a height of 50 with LineHeight 16
                // and LineSpacing 4 gives floor(50 / 20) = 2 lines, even if more lines were
                // produced.
                int totalLines = (int)Math.Min(
                    Math.Floor(region.Height / lineSpacing),
                    _textLines.Count);

                float totalLinesHeight = totalLines * lineSpacing;

                // The offset factor is 0.5 only when every bit of the centre flag is set, and 1.0
                // otherwise. The factor is used only when the matching Right or Bottom bits are
                // also set.
                float lineHToleranceFactor = ((layout & TextLayout.HCenter) == TextLayout.HCenter ? 0.5f : 1.0f);
                float lineVToleranceFactor = ((layout & TextLayout.VCenter) == TextLayout.VCenter ? 0.5f : 1.0f);

                float lineY = region.Top;
                // Shifts the block down by the unused height times the factor. For example, 50 -
                // 40 = 10 gives +10, or +5 when VCenter is set. Floor keeps the start on a whole
                // pixel.
                if ((layout & TextLayout.Bottom) == TextLayout.Bottom)
                {
                    lineY += (float)Math.Floor((region.Height - totalLinesHeight) * lineVToleranceFactor);
                }

                for (int i = 0; i < totalLines; i++)
                {
                    Canvas2D.TextLineInfo lineInfo = _textLines[i];

                    // Empty lines, such as those from consecutive newlines, draw nothing but still
                    // take up one line pitch below.
                    if (!lineInfo.IsEmpty)
                    {
                        float lineX = region.Left;

                        // Each line is placed on its own using its measured LineWidth, so lines of
                        // different widths align right or centre one by one.
                        if ((layout & TextLayout.Right) == TextLayout.Right)
                        {
                            lineX += (float)Math.Floor((region.Width - lineInfo.LineWidth) * lineHToleranceFactor);
                        }

                        // The position is floored to whole pixels, and DrawText draws only the
                        // substring this line covers.
                        this.DrawText(font,
                            new Vector2(lineX, lineY).Floored,
                            text.Substring(lineInfo.StartIndex, lineInfo.CharCount),                          
                            options,
                            colorTint);
                    }

                    lineY += lineSpacing;
                }
            }
        }

        /// <summary>
        /// Greedy word wrap into the static _textLines. lastCheckPoint counts chars and width from
        /// the current line start, and curInfo holds the last break taken at a space. When a char
        /// would overflow, curInfo is committed and i rewinds to just after it. Example: width
        /// limit 30, each char 10 including spacing, "ab cd" gives the lines "ab" and "cd".
        /// </summary>
        private static bool BreakTextIntoLines(SpriteFont font, string text, float maxLineWidth, float xSpacing)
        {
            // _textLines is static, so it is shared by every canvas. DrawTextLayout reads it
            // straight after this call fills it.
            _textLines.Clear();

            // lastCheckPoint's StartIndex stays 0; SetCheckPoint copies only CharCount and
            // LineWidth, so each line's start index is kept in curInfo alone.
            Canvas2D.TextLineInfo lastCheckPoint = new TextLineInfo(),
                curInfo = new TextLineInfo();


            int i = 0;
            while (i < text.Length)
            {
                char ch = text[i];

                // A newline commits everything gathered so far, trailing spaces and empty lines
                // included. The next line starts right after the '\n'.
                if (ch == '\n')
                {
                    // CR always breaks
                    curInfo.SetCheckPoint(ref lastCheckPoint);
                    _textLines.Add(curInfo);

                    lastCheckPoint = curInfo = new TextLineInfo();
                    curInfo.StartIndex = ++i;
                    continue;
                }

                // Try to break line at each space char
                // (we also need to update each time we pass any char)
                if (ch == ' ')
                {
                    // A break point is recorded before the space is added, so a committed line
                    // leaves out the space. A space at the very start of a line sets no break
                    // point.
                    if (!lastCheckPoint.IsEmpty)
                    {
                        // when we already got at least 1 char in the line
                        curInfo.SetCheckPoint(ref lastCheckPoint);
                    }
                }

                // Uses the same fallback as DrawText. The width is read straight from charInfo
                // here, so both the char and MissingCharCode must exist in the font.
                SpriteCharInfo charInfo 
                    = font[ch] 
                    ?? font[Canvas2D.MissingCharCode];

                // Before processing char we evaluate new width
                float newWidth = charInfo.Size.X + xSpacing;

                // Strict comparison: a char that brings the width exactly to maxLineWidth still
                // fits. In the example, the space takes the width to exactly 30 and stays on the
                // line.
                if (maxLineWidth < lastCheckPoint.LineWidth + newWidth)
                {
                    // We need to transfer line to new iteration
                    if (maxLineWidth < newWidth)
                    {
                        // Damn, single char does not fit the line. Terminate procedure
                        return false;
                    }

                    // No space has been seen on this line, so it is broken in the middle of a word
                    // after the last char that fit.
                    if (curInfo.IsEmpty)
                    {
                        curInfo.SetCheckPoint(ref lastCheckPoint);
                    }

                    // In the example, the line committed here is curInfo (start 0, 2 chars). The
                    // text after the break, " c", will be measured again on the next pass.
                    _textLines.Add(curInfo);

                    // switching to next line
                    i = curInfo.StartIndex + curInfo.CharCount; // Move cursor to remaining portion

                    // The index is in range because the committed part ends at or before the char
                    // that overflowed. Only one space is skipped, so any further spaces begin the
                    // next line.
                    if (text[i] == ' ')
                    {
                        // Skip paddding char
                        i++;
                    }

                    lastCheckPoint = curInfo = new TextLineInfo();
                    curInfo.StartIndex = i;
                }
                else
                {
                    // We may continue the line right now
                    lastCheckPoint.LineWidth += newWidth;
                    // The char fits and becomes part of the running line. curInfo is not updated
                    // until the next space, newline or overflow.
                    lastCheckPoint.CharCount++;
                    i++;
                }
            }


            // Final dudas
            if (!lastCheckPoint.IsEmpty)
            {
                // The text left after the last break becomes the final line. A string that ends in
                // a newline leaves an empty lastCheckPoint, so no extra line is added.
                curInfo.SetCheckPoint(ref lastCheckPoint);
                _textLines.Add(curInfo);
            }

            return true;
        }

	    #endregion

        #region Transformation

        /// <summary>
        /// Affine transform applied by most drawing methods to positions before they reach the
        /// batch. DrawBuffer passes it to the renderer instead.
        /// </summary>
        private Transform2D   _transform = Transform2D.Empty;
        /// <summary>
        /// Fixed-size storage for PushTransform. Entries at or above _transformStackSize are stale
        /// and are never read.
        /// </summary>
        private Transform2D[] _transformStack = new Transform2D[TRANSFORM_STACK_MAX_SIZE];
        /// <summary>
        /// Number of saved transforms. Push writes at this index and then increments it; Pop
        /// decrements it and then reads.
        /// </summary>
        private int _transformStackSize = 0;

        /// <summary>
        /// Gets or sets current transformation
        /// </summary>
        public Transform2D Transform
        {
            get
            {
                return _transform;
            }
            set
            {
                _transform = value;
            }
        }

        /// <summary>
        /// Resets transformation state to identity.
        /// Identical to <code>SetTransform(Transform2D.Empty)</code> but with better performance
        /// </summary>
        public void ResetTransform()
        {
            _transform = Transform2D.Empty;
        }

        /// <summary>
        /// Sets current transformation by replacing it. 
        /// </summary>
        /// <param name="transform">Transformation to set to</param>
        /// <remarks>
        /// <para>
        /// Applies new transformation to current state by replacing it. If you want to apply the transformation to it
        /// rather than replace current state, consider using ApplyTransform method instead.
        /// </para>
        /// <para>
        /// Identical to Transform property setter.
        /// </para>
        /// </remarks>
        public void SetTransform(ref Transform2D transform)
        {
            _transform = transform;
        }

        /// <summary>
        /// Applies new transformation to current state on the right (post-multiply mode).
        /// </summary>
        /// <param name="transform">Transformation to apply</param>
        /// <remarks>
        /// <para>
        /// Applies new transformation to current state by multiplying current transformation by user specified
        /// transformation on the right (post-multiply mode). That is, new transformation will be applied
        /// after the current one.
        /// </para>
        /// </remarks>
        public void ApplyTransform(ref Transform2D transform)
        {
            // The current transform is copied first, so Multiply never reads from the field it is
            // writing through its out parameter.
            Transform2D oldTransform = _transform;
            Transform2D.Multiply(ref oldTransform, ref transform, out _transform);
        }

        /// <summary>
        /// Applies new transformation to current state before the existing one (pre-multiply).
        /// </summary>
        /// <param name="transform">Transformation to apply before the existing one</param>
        /// <remarks>
        /// <para>
        /// Applies new transformation to current state by multiplying current transformation by user specified
        /// transformation on the right (pre-multiply mode). That is, new transformation will be applied
        /// before the current one.
        /// </para>
        /// </remarks>
        public void ApplyTransformBefore(ref Transform2D transform)
        {
            Transform2D oldTransform = _transform;
            // Same as ApplyTransform with the two operands swapped, so the new transform comes
            // first in the product.
            Transform2D.Multiply(ref transform, ref oldTransform, out _transform);
        }

        public void SetTransform(ref ITransform transform)
        {
            // The interface object writes straight into _transform, replacing the current
            // transform.
            transform.GetTransform(out _transform);
        }

        public void ApplyTransform(ref ITransform transform)
        {
            Transform2D oldTransform = _transform;
            // The interface transform is copied into a local first so it can be passed by ref to
            // Multiply.
            Transform2D tfm; transform.GetTransform(out tfm);

            Transform2D.Multiply(ref oldTransform, ref tfm, out _transform);
        }

        public void ApplyTransformBefore(ref ITransform transform)
        {
            Transform2D oldTransform = _transform;
            Transform2D tfm; transform.GetTransform(out tfm);

            Transform2D.Multiply(ref tfm, ref oldTransform, out _transform);
        }


        /// <summary>
        /// Save current transformation in transformation stack.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Pushes current transformation into transformation stack to allow restore it later. If maximum stack
        /// size is reached, raises <see cref="System.Exception"/>
        /// </para>
        /// </remarks>
        public void PushTransform()
        {
            // The check runs before the write, so the array is never indexed past its 64 slots.
            if (!(_transformStackSize < TRANSFORM_STACK_MAX_SIZE))
                throw new Exception("Transformation stack overflow");

            _transformStack[_transformStackSize++] = _transform;
        }

        /// <summary>
        /// Restores transformation from the transformation stack.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Restores transformation state from the transformation stack, or raises <see cref="System.Exception"/>
        /// when transformation stack is empty.
        /// </para>
        /// </remarks>
        public void PopTransform()
        {
            if (_transformStackSize > 0)
            {
                _transformStackSize--;
                // The popped slot is left in the array; only the count shows it is free.
                _transform = _transformStack[_transformStackSize];
            }
            else
            {
                throw new Exception("Can't pop. Transformation stack is empty");
            }
        }

        /// <summary>
        /// Applies translation transformation to current state
        /// </summary>
        /// <param name="offsetX">Horizontal offset</param>
        /// <param name="offsetY">Vertical offset</param>
        public void Translate(float offsetX, float offsetY)
        {
            this.Translate(new Vector2(offsetX, offsetY));
        }

        /// <summary>
        /// Applies translation transformation to current state
        /// </summary>
        /// <param name="offset">Translation offset</param>
        public void Translate(Vector2 offset)
        {
            // Translate, Rotate and Scale all build one elementary transform and combine it
            // through ApplyTransform, so they stack onto the current transform instead of
            // replacing it.
            Transform2D offsetTransform;
            Transform2D.CreateTranslation(ref offset, out offsetTransform);
            this.ApplyTransform(ref offsetTransform);
        }

        /// <summary>
        /// Applies rotation transformation defined by specified angle around point (0;0)
        /// </summary>
        /// <param name="angleRad">Rotation angle in radians</param>
        public void Rotate(float angleRad)
        {
            Transform2D rotationTransform;
            Transform2D.CreateRotation(angleRad, out rotationTransform);
            this.ApplyTransform(ref rotationTransform);
        }

        /// <summary>
        /// Applies rotation transformation defined by specified angle around point defined by origin
        /// </summary>
        /// <param name="angleRad">Rotation angle in radians</param>
        /// <param name="origin">Rotation origin point</param>
        public void Rotate(float angleRad, Vector2 origin)
        {
            // The origin overload builds a rotation about origin, not about (0,0).
            Transform2D rotationTransform;
            Transform2D.CreateRotation(angleRad, ref origin, out rotationTransform);
            this.ApplyTransform(ref rotationTransform);
        }

        /// <summary>
        /// Applies rotation transformation defined by specified angle around point defined by origin
        /// </summary>
        /// <param name="angleRad">Rotation angle in radians</param>
        /// <param name="originX">Origin X-coord</param>
        /// <param name="originY">Origin Y-coord</param>
        public void Rotate(float angleRad, float originX, float originY)
        {
            this.Rotate(angleRad, new Vector2(originX, originY));
        }

        /// <summary>
        /// Applies scaling by factor around (0, 0) origin
        /// </summary>
        /// <param name="factor">Uniform scaling factor</param>
        public void Scale(float factor)
        {
            // A uniform factor is spread into a Vector2 with both components equal and sent
            // through the vector overload.
            this.Scale(new Vector2(factor));
        }

        public void Scale(float factor, Vector2 origin)
        {
            this.Scale(new Vector2(factor), origin);
        }

        public void Scale(Vector2 factor)
        {
            Transform2D scaleTransform;
            Transform2D.CreateScaling(ref factor, out scaleTransform);
            this.ApplyTransform(ref scaleTransform);
        }

        public void Scale(Vector2 factor, Vector2 origin)
        {
            // Scaling about origin leaves that point where it is after the transform.
            Transform2D scaleTransform;
            Transform2D.CreateScaling(ref factor, ref origin, out scaleTransform);
            this.ApplyTransform(ref scaleTransform);
        }

        public void Scale(float factor, float originX, float originY)
        {
            this.Scale(factor, new Vector2(originX, originY));
        }

        public void Scale(Vector2 factor, float originX, float originY)
        {
            this.Scale(factor, new Vector2(originX, originY));
        }
        #endregion

        #region Draw primitives :: Prepare methods

        /// <summary>
        /// Maps the 64 unit-square ellipse points into boundingRect as reference * size + leftTop.
        /// For example, rect left-top (10,20) and size (100,50) map (1, 0.5) to (110, 45). The
        /// returned array is the shared buffer, so it is valid only until the next call.
        /// </summary>
        private Vector2[] PrepareEllipseOffsets(Rect boundingRect)
        {
            Vector2[] references =  Canvas2D.EllipseDrawInfo.EllipseSegments;

            // The buffer is created on first use, and again only if the segment table length
            // changes.
            if (_preparedEllipseOffsets == null || _preparedEllipseOffsets.Length != references.Length)
                _preparedEllipseOffsets = new Vector2[references.Length];

            Vector2 leftTop = boundingRect.LeftTop, size = boundingRect.Size;
            for (int i = 0; i < references.Length; i++)
            {
                _preparedEllipseOffsets[i] = references[i] * size + leftTop;
            }
            return _preparedEllipseOffsets;
        }



        #endregion

        #region Hand-optimized primitive helpers

        /// <summary>
        /// Writes two triangles, 0-1-2 and 0-2-3, offset by BaseIndex. They match the corner order
        /// left-top, right-top, right-bottom, left-bottom that every quad builder here uses. The
        /// fragment must have at least 6 index slots.
        /// </summary>
        private static unsafe void PopulateQuadIndices(ref FragmentLocation location)
        {
            *(location.Indices    ) = location.BaseIndex;
            *(location.Indices + 1) = (ushort)(location.BaseIndex + 1);
            *(location.Indices + 2) = (ushort)(location.BaseIndex + 2);
            *(location.Indices + 3) = location.BaseIndex;
            *(location.Indices + 4) = (ushort)(location.BaseIndex + 2);
            *(location.Indices + 5) = (ushort)(location.BaseIndex + 3);
        }

		/// <summary>
		/// Applies x' = M11*x + M12*y + TX and y' = M21*x + M22*y + TY in place to two consecutive
		/// vertices. Both components are built in one constructor call from the old X and Y. For
		/// example, TX = 5 with an identity matrix moves (1,2) to (6,2).
		/// </summary>
		private static unsafe void Transform2Vertices(ref Transform2D t, Vertex2D* v)
		{
			(v    )->XY = new Vector2(t.M11 * (v    )->XY.X + t.M12 * (v    )->XY.Y + t.TX, t.M21 * (v    )->XY.X + t.M22 * (v    )->XY.Y + t.TY);
			(v + 1)->XY = new Vector2(t.M11 * (v + 1)->XY.X + t.M12 * (v + 1)->XY.Y + t.TX, t.M21 * (v + 1)->XY.X + t.M22 * (v + 1)->XY.Y + t.TY);
		}

		/// <summary>
		/// Same in-place affine step as Transform2Vertices, written out for the four corners of a
		/// quad.
		/// </summary>
		private static unsafe void Transform4Vertices(ref Transform2D t, Vertex2D* v)
		{
			(v    )->XY = new Vector2(t.M11 * (v    )->XY.X + t.M12 * (v    )->XY.Y + t.TX, t.M21 * (v    )->XY.X + t.M22 * (v    )->XY.Y + t.TY);
			(v + 1)->XY = new Vector2(t.M11 * (v + 1)->XY.X + t.M12 * (v + 1)->XY.Y + t.TX, t.M21 * (v + 1)->XY.X + t.M22 * (v + 1)->XY.Y + t.TY);
			(v + 2)->XY = new Vector2(t.M11 * (v + 2)->XY.X + t.M12 * (v + 2)->XY.Y + t.TX, t.M21 * (v + 2)->XY.X + t.M22 * (v + 2)->XY.Y + t.TY);
			(v + 3)->XY = new Vector2(t.M11 * (v + 3)->XY.X + t.M12 * (v + 3)->XY.Y + t.TX, t.M21 * (v + 3)->XY.X + t.M22 * (v + 3)->XY.Y + t.TY);

		}

		/// <summary>
		/// Loop form of the same in-place affine step for count consecutive vertices, starting at
		/// v.
		/// </summary>
		private static unsafe void TransformVertices(ref Transform2D t, int count, Vertex2D* v)
		{
			for (int i = 0; i < count; i++)
			{
				v->XY = new Vector2(
					t.M11 * v->XY.X + t.M12 * v->XY.Y + t.TX,
					t.M21 * v->XY.X + t.M22 * v->XY.Y + t.TY
					);
                v++;
			}
		}

		/// <summary>
		/// Adds offset after the transform, so the shift is in screen space and is not rotated or
		/// scaled. DrawFilledEllipse uses it with (0.5, 0.5).
		/// </summary>
		private static unsafe void TransformVertices(ref Transform2D t, int count, Vertex2D* v, Vector2 offset)
		{
			for (int i = 0; i < count; i++)
			{
				v->XY = new Vector2(
					t.M11 * v->XY.X + t.M12 * v->XY.Y + t.TX + offset.X,
					t.M21 * v->XY.X + t.M22 * v->XY.Y + t.TY + offset.Y
					);
				v++;
			}
		}

		#endregion


		#region Draw primitives :: DrawBuffer methods

        /// <summary>
        /// Draws with no texture and ColorU.Blank as the tint.
        /// </summary>
        public void DrawBuffer(VertexBuffer buffer)
        {
            this.DrawBuffer(buffer, null, ColorU.Blank);
        }

        public void DrawBuffer(VertexBuffer buffer, ColorU colorTint)
        {
            this.DrawBuffer(buffer, null, colorTint);
        }

        /// <summary>
        /// A buffer with no vertices returns before SetCanvas, so the renderer is not switched to
        /// this canvas. The vertices are not changed here; _transform is given to the renderer with
        /// the buffer.
        /// </summary>
        public void DrawBuffer(VertexBuffer buffer, BaseTexture texture, ColorU colorTint)
        {
            if (null == buffer) throw new ArgumentNullException("buffer");

            if(buffer.VertexCount > 0)
            {
                _renderer.SetCanvas(this, texture);
                _renderer.DrawVertexBuffer(buffer, _transform, colorTint);
            }
        }

		#endregion

		#region Draw primitives :: Basic

        public void DrawLine(float startX, float startY, float endX, float endY, ColorU colorTint)
        {
            this.DrawLine(
                new Vector2(startX, startY), 
                new Vector2(endX, endY),
                colorTint);
        }

        /// <summary>
        /// Builds a 2-vertex line fragment. Each endpoint is transformed inline and shifted by 0.5
        /// on both axes, so that with an identity transform (10,10) becomes (10.5,10.5). Only
        /// position, colour and depth are written.
        /// </summary>
        public unsafe void DrawLine(Vector2 start, Vector2 end, ColorU color)
        {
            _renderer.SetCanvas(this, null);
            FragmentLocation location;
            _renderer.AllocateFragment(VertexFragment.Line, out location);

            Vertex2D* vertices = location.Vertices;

            vertices->XY = new Vector2(
                _transform.M11 * start.X + _transform.M12 * start.Y + _transform.TX + 0.5f, //-V112
                _transform.M21 * start.X + _transform.M22 * start.Y + _transform.TY + 0.5f
                );
            vertices->Color = color;
            vertices->Z = _Z;
            
            (vertices + 1)->XY = new Vector2(
                _transform.M11 * end.X + _transform.M12 * end.Y + _transform.TX + 0.5f, //-V112
                _transform.M21 * end.X + _transform.M22 * end.Y + _transform.TY + 0.5f
                );
            (vertices + 1)->Color = color;
            (vertices + 1)->Z = _Z;

            *(location.Indices) = location.BaseIndex;
            *(location.Indices + 1) = (ushort)(location.BaseIndex + 1);
        }

        public void DrawRect(float x, float y, float width, float height, ColorU colorTint)
        {
            this.DrawRect(Rect.FromBox(x, y, width, height), colorTint);
        }

        public unsafe void DrawRect(Rect rect, ColorU colorTint)
        {
            _renderer.SetCanvas(this, null);
            // Pulls the right and bottom edges in by one unit so the outline covers exactly the
            // rect's pixels. For example, Rect(0,0,10,10) gets corners at 0 and 9, then 0.5 and
            // 9.5 after the half-pixel shift.
            rect.Right--; rect.Bottom--;
            FragmentLocation location;
            // The rect fragment holds four corners and eight indices: the edges 0-1, 1-2, 2-3 and
            // 3-0.
            _renderer.AllocateFragment(VertexFragment.Rect, out location);

            Vertex2D* vertices = location.Vertices;
            vertices->XY = new Vector2(
                _transform.M11 * rect.Left + _transform.M12 * rect.Top + _transform.TX + 0.5f,
                _transform.M21 * rect.Left + _transform.M22 * rect.Top + _transform.TY + 0.5f
                );
            vertices->Z = _Z;
            vertices->Color = colorTint;
            (vertices + 1)->XY = new Vector2(
                _transform.M11 * rect.Right + _transform.M12 * rect.Top + _transform.TX + 0.5f,
                _transform.M21 * rect.Right + _transform.M22 * rect.Top + _transform.TY + 0.5f
                );
            (vertices + 1)->Z = _Z;
            (vertices + 1)->Color = colorTint;
            (vertices + 2)->XY = new Vector2(
                _transform.M11 * rect.Right + _transform.M12 * rect.Bottom + _transform.TX + 0.5f,
                _transform.M21 * rect.Right + _transform.M22 * rect.Bottom + _transform.TY + 0.5f
                );
            (vertices + 2)->Z = _Z;
            (vertices + 2)->Color = colorTint;
            (vertices + 3)->XY = new Vector2(
                _transform.M11 * rect.Left + _transform.M12 * rect.Bottom + _transform.TX + 0.5f,
                _transform.M21 * rect.Left + _transform.M22 * rect.Bottom + _transform.TY + 0.5f
                );
            (vertices + 3)->Z = _Z;
            (vertices + 3)->Color = colorTint;

            *(location.Indices) = location.BaseIndex;
            *(location.Indices + 1) = (ushort)(location.BaseIndex + 1);
            *(location.Indices + 2) = (ushort)(location.BaseIndex + 1);
            *(location.Indices + 3) = (ushort)(location.BaseIndex + 2);
            *(location.Indices + 4) = (ushort)(location.BaseIndex + 2);
            *(location.Indices + 5) = (ushort)(location.BaseIndex + 3);
            *(location.Indices + 6) = (ushort)(location.BaseIndex + 3);
            *(location.Indices + 7) = location.BaseIndex;
		}

        /// <summary>
        /// Fills a quad whose UV1 runs from (0,0) to (1,1) across the rect. When a brush is set,
        /// its region goes into UV2. The corners are transformed after the UVs are written, and no
        /// half-pixel shift is added.
        /// </summary>
        public unsafe void DrawFilledRect(Rect region, ColorU colorTint)
        {
            _renderer.SetCanvas(this, null);
            FragmentLocation location;
            _renderer.AllocateFragment(
                VertexFragment.Quad, out location);

            Vertex2D* vertices = location.Vertices;
            vertices->XY = region.LeftTop;
            vertices->Color = colorTint;
            vertices->UV1 = new Vector2(0, 0);
            vertices->Z = _Z;

            (vertices + 1)->XY = region.RightTop;
            (vertices + 1)->Color = colorTint;
            (vertices + 1)->UV1 = new Vector2(1, 0);
            (vertices + 1)->Z = _Z;

            (vertices + 2)->XY = region.RightBottom;
            (vertices + 2)->Color = colorTint;
            (vertices + 2)->UV1 = new Vector2(1, 1);
            (vertices + 2)->Z = _Z;

            (vertices + 3)->XY = region.LeftBottom;
            (vertices + 3)->Color = colorTint;
            (vertices + 3)->UV1 = new Vector2(0, 1);
            (vertices + 3)->Z = _Z;

            // UV2 is written only when a brush is set; otherwise the fragment's UV2 values are not
            // written here.
            if (null != _currentBrush)
            {
                FillBrushCoords(vertices);
            }

            Transform4Vertices(ref _transform, vertices);

            PopulateQuadIndices(ref location);
        }

        public void DrawFilledRect(float x, float y, float width, float height, ColorU colorTint)
        {
            // This overload converts a width and height into right and bottom edges for the
            // four-edge Rect constructor.
            this.DrawFilledRect(new Rect(x, y, x + width, y + height), colorTint);
        } 

        /// <summary>
        /// Outlines an ellipse using the 64 shared unit-square points placed in region. Segment i
        /// joins vertex i to vertex i+1, and the last vertex joins back to vertex 0, which closes
        /// the loop. All vertices are transformed once at the end, with no half-pixel shift.
        /// </summary>
        public unsafe void DrawEllipse(Rect region, ColorU colorTint)
        {
            _renderer.SetCanvas(this, null);
            FragmentLocation location;
            _renderer.AllocateFragment(
                Canvas2D.EllipseDrawInfo.EllipseFragment, 
                out location);

            Vector2 position = region.LeftTop;
            Vector2 size = region.Size;
            Vector2[] references = Canvas2D.EllipseDrawInfo.EllipseSegments;
            
            int lastIndex = references.Length - 1;
            
            Vertex2D* vertices = location.Vertices;
            ushort* indices = location.Indices;
            ushort baseIndex = location.BaseIndex;

            for (int i = 0; i < references.Length; i++)
            {
                // The reference points lie in the unit square, so multiplying by size and adding
                // the left-top corner puts each point inside region.
                vertices->XY = (references[i] * size) + position;
                vertices->Z = _Z;
                vertices->Color = colorTint;

                vertices++;

                *(indices) = (ushort)(baseIndex + i);
                *(indices + 1) = (ushort)(baseIndex + ((i == lastIndex) ? 0 : i + 1));
                indices += 2;
            }

            // The vertices pointer has moved past the end, so the transform starts again from
            // location.Vertices.
            TransformVertices(ref _transform, references.Length, location.Vertices);
        }

        public void DrawEllipse(float x, float y, float width, float height, ColorU colorTint)
        {
            this.DrawEllipse(new Rect(x, y, x + width, y + height), colorTint);
        }

        /// <summary>
        /// Fills an ellipse as a triangle fan stored as a triangle list. The centre vertex sits at
        /// BaseIndex, and triangle i is (rim i, rim i+1, centre), with the last triangle wrapping
        /// back to rim 0. UV1 follows the unit-square points so a texture covers the bounding box.
        /// All 65 vertices get the transform plus a (0.5, 0.5) shift.
        /// </summary>
        public unsafe void DrawFilledEllipse(Rect region, ColorU colorTint)
        {
            _renderer.SetCanvas(this, null);
            FragmentLocation location;
            
            _renderer.AllocateFragment(
                Canvas2D.EllipseDrawInfo.FilledEllipseFragment, 
                out location);

            Vector2 position = region.LeftTop;
            Vector2 size = region.Size;
            Vector2[] references = Canvas2D.EllipseDrawInfo.EllipseSegments;

            // Without a brush, UV2 is spread over Rect.Unit, so the brush coordinates still vary
            // across the shape.
            Rect texRegion = (_currentBrush != null) 
                ? _currentBrush.TransformedRegion
                : Rect.Unit;

            Vector2 texPosition = texRegion.LeftTop;
            Vector2 texSize = texRegion.Size;

            int lastIndex = references.Length - 1;

            Vertex2D* vertices = location.Vertices;
            ushort* indices = location.Indices;
            // Rim indices start one past BaseIndex because the centre vertex takes the first slot.
            ushort baseIndex = (ushort)(location.BaseIndex + 1);

            vertices->XY = region.Center;
            vertices->Z = _Z;
            vertices->Color = colorTint;
            vertices->UV1 = Vector2.Unit.Half;
            vertices->UV2 = texRegion.Center;
            // After this step, vertices[i] refers to rim vertex i, one slot past the centre.
            vertices++;

            for (int i = 0; i < references.Length; i++)
            {
                vertices[i].XY = (references[i] * size) + position;
                vertices[i].Z = _Z;
                vertices[i].Color = colorTint;

                vertices[i].UV1 = references[i];
                vertices[i].UV2 = references[i] * texSize + texPosition;

                *(indices) = (ushort)(baseIndex + i);
                *(indices + 1) = (ushort)(baseIndex + ((i == lastIndex) ? 0 : i + 1));
                *(indices + 2) = location.BaseIndex;
                indices += 3;
            }

            TransformVertices(ref _transform, Canvas2D.EllipseDrawInfo.FilledEllipseFragment.VertexCount, location.Vertices, new Vector2(0.5f, 0.5f));
        }

        public void DrawFilledEllipse(float x, float y, float width, float height, ColorU colorTint)
        {
            this.DrawFilledEllipse(new Rect(x, y, x + width, y + height), colorTint);
        }


        public void DrawPolyline(Vector2[] points, ColorU colorTint)
        {
            // -1 as the count means from startElement to the end of the array.
            this.DrawPolyline(points, 0, -1, colorTint);
        }

        public void DrawPolyline(Vector2[] points, int startElement, int elementCount, ColorU colorTint)
        {
            this.DrawPolyline(points, startElement, elementCount, colorTint, false);
        }

        public void DrawPolygon(Vector2[] points, ColorU colorTint)
        {
            this.DrawPolygon(points, 0, -1, colorTint);
        }

        public void DrawPolygon(Vector2[] points, int startElement, int elementCount, ColorU colorTint)
        {
            this.DrawPolyline(points, startElement, elementCount, colorTint, true);
        }

        /// <summary>
        /// Shared body of the unstyled polyline and polygon. Each consecutive pair of points
        /// becomes one line-list segment, and a polygon adds the segment from the last point to the
        /// first. For example, 4 points give 3 segments (6 indices) open, or 4 segments (8 indices)
        /// closed. Fewer than 2 points throws.
        /// </summary>
        private unsafe void DrawPolyline(Vector2[] points, int startElement, int elementCount, ColorU colorTint, bool connectLastWithFirst)
        {
            if (null == points) throw new ArgumentNullException("points");

            if (startElement < 0 || startElement >= points.Length)
            {
                throw new ArgumentException("startElement", "Start element is out of array index");
            }

            // If element count is not specified or it exceeds array bounds, just clamp it
            if (elementCount == -1)
            {
                // Only -1 is treated as "to the end". Any other count must fit inside the array or
                // the call throws.
                elementCount = points.Length - startElement;
            }
            else if (startElement + elementCount > points.Length)
            {
                throw new ArgumentException("elementCount", "End element is out of array index");
            }

            // Drawing polylines actually requires separate segments
            if (elementCount > 1)
            {
                if (elementCount <= MAX_ATOMIC_POLYGON_LENGTH)
                {
                    this._renderer.SetCanvas(this, null);

                    int totalVertices = elementCount;

                    // A closed shape needs as many segments as points; an open one needs one
                    // fewer.
                    int totalSegments = elementCount - (connectLastWithFirst ? 0 : 1);

                    VertexFragment vf = new VertexFragment(totalVertices, totalSegments * 2, PrimitiveType.LineList);
                    FragmentLocation location;
                    _renderer.AllocateFragment(vf, out location);

                    Vertex2D* vertices = location.Vertices;
                    ushort* indices = location.Indices;
                    ushort baseIndex = location.BaseIndex;

                    for (int i = 0; i < totalVertices; i++)
                    {
                        // Each point is transformed, then shifted by half a pixel like the single
                        // DrawLine.
                        Transform2D.Multiply(ref _transform, ref points[i + startElement], out (vertices)->XY);
                        vertices->XY = vertices->XY + new Vector2(0.5f, 0.5f);
                        vertices->Z = _Z;
                        vertices->Color = colorTint;

                        // Every vertex but the last starts a segment to the next one. The last
                        // vertex writes the closing segment back to BaseIndex only for a polygon.
                        if (i < totalVertices - 1)
                        {
                            *(indices) = baseIndex;
                            *(indices + 1) = (ushort)(baseIndex + 1);
                            indices += 2;
                            baseIndex++;
                        }
                        else if (connectLastWithFirst)
                        {
                            *(indices) = baseIndex;
                            *(indices + 1) = location.BaseIndex;
                        }

                        vertices++;
                    }
                }
                else
                {
                    // Tile window, 32767 maximum
                    int window = UInt16.MaxValue / 2;

                    // Points are drawn in windows of 32767. Each window after the first starts one
                    // point earlier so it joins the previous window. For example, 70000 points
                    // become the point ranges 0..32766, 32766..65533 and 65533..69999, and each
                    // piece takes the single-fragment path.
                    for (int i = 0; i < elementCount; i += window)
                    {
                        this.DrawPolyline(points, startElement + i - ((i == 0) ? 0 : 1), Math.Min(window, elementCount - i) + ((i == 0) ? 0 : 1), colorTint, false);
                    }

                    // The closing segment is drawn on its own as a 2-point open polyline from the
                    // last point back to the first.
                    if (connectLastWithFirst)
                    {
                        DrawPolyline(
                            new Vector2[]
                                {
                                    points[startElement + (elementCount - 1)],
                                    points[startElement]
                                },
                            0,
                            2,
                            colorTint,
                            false);
                    }
                }
            }
            else
            {
                throw new ArgumentException("Drawing polyline/polygon required at least 2 points");
            }
        }

        /// <summary>
        /// Copies three caller vertices into a triangle fragment, with flags choosing each
        /// conversion. SkipXYTransform keeps the given positions, and ForceCanvasZ writes _Z.
        /// TransformUV1 maps UV1 through texture only when texture is non-null, and TransformUV2
        /// maps UV2 through the brush texture only when one is set. No half-pixel shift is added.
        /// </summary>
        public unsafe void DrawTriangle(
			BaseTexture texture,                
			ref Vertex2D vertex1, 
			ref Vertex2D vertex2, 
			ref Vertex2D vertex3,
			DrawingFlags flags)
        {
            _renderer.SetCanvas(this, texture);
            FragmentLocation location;
            _renderer.AllocateFragment(
                VertexFragment.Triangle, out location);

            Vertex2D* vertices = location.Vertices;
            ushort* indices = location.Indices;

            // Build and transform vertices
			if ((flags & DrawingFlags.SkipXYTransform) == DrawingFlags.SkipXYTransform)
			{
                vertices->XY = vertex1.XY;
                (vertices + 1)->XY = vertex2.XY;
                (vertices + 2)->XY = vertex3.XY;
			}
			else
			{
                Transform2D.Multiply(ref _transform, ref vertex1.XY, out vertices->XY);
                Transform2D.Multiply(ref _transform, ref vertex2.XY, out (vertices + 1)->XY);
                Transform2D.Multiply(ref _transform, ref vertex3.XY, out (vertices + 2)->XY);
			}
            if ((flags & DrawingFlags.ForceCanvasZ) == DrawingFlags.ForceCanvasZ)
            {
                (vertices + 2)->Z = (vertices + 1)->Z = vertices->Z = _Z;   
            }
            else
            {
                vertices->Z = vertex1.Z;
                (vertices + 1)->Z = vertex2.Z;
                (vertices + 2)->Z = vertex3.Z;
            }
            vertices->Color = vertex1.Color;
            (vertices + 1)->Color = vertex2.Color;
            (vertices + 2)->Color = vertex3.Color;
			if (texture != null && (flags & DrawingFlags.TransformUV1) == DrawingFlags.TransformUV1)
			{
                texture.Transform(ref vertex1.UV1, out vertices->UV1);
                texture.Transform(ref vertex2.UV1, out (vertices + 1)->UV1);
                texture.Transform(ref vertex3.UV1, out (vertices + 2)->UV1);
            }
            else
            {
                vertices->UV1 = vertex1.UV1;
                (vertices + 1)->UV1 = vertex2.UV1;
                (vertices + 2)->UV1 = vertex3.UV1;
            }
            // The brush texture is read from _states; the Brush setter keeps it equal to the
            // current brush's Pattern, or null.
            BaseTexture brush = _states.BrushTexture;
			if (brush != null && (flags & DrawingFlags.TransformUV2) == DrawingFlags.TransformUV2)
			{
                brush.Transform(ref vertex1.UV2, out vertices->UV2);
                brush.Transform(ref vertex2.UV2, out (vertices + 1)->UV2);
                brush.Transform(ref vertex3.UV2, out (vertices + 2)->UV2);
            }
            else
            {
                vertices->UV2 = vertex1.UV2;
                (vertices + 1)->UV2 = vertex2.UV2;
                (vertices + 2)->UV2 = vertex3.UV2;
            }
            *(indices)      = location.BaseIndex;
            *(indices + 1)  = (ushort)(location.BaseIndex + 1);
            *(indices + 2)  = (ushort)(location.BaseIndex + 2);
        }

        /// <summary>
        /// Quad version of DrawTriangle with the same flag rules. The indices form triangles 0-1-2
        /// and 0-2-3, so the vertices should come in order around the quad.
        /// </summary>
        public unsafe void DrawQuad(
			BaseTexture texture,
			ref Vertex2D vertex1,
			ref Vertex2D vertex2,
			ref Vertex2D vertex3,
			ref Vertex2D vertex4,
			DrawingFlags flags)
        {
			_renderer.SetCanvas(this, texture);

            FragmentLocation location;
            _renderer.AllocateFragment(
                VertexFragment.Quad, out location);

            Vertex2D* vertices = location.Vertices;
            ushort* indices = location.Indices;

            // Build and transform vertices
			if ((flags & DrawingFlags.SkipXYTransform) == DrawingFlags.SkipXYTransform)
			{
                vertices->XY = vertex1.XY;
                (vertices + 1)->XY = vertex2.XY;
                (vertices + 2)->XY = vertex3.XY;
                (vertices + 3)->XY = vertex4.XY;
            }
            else
            {
                Transform2D.Multiply(ref _transform, ref vertex1.XY, out vertices->XY);
                Transform2D.Multiply(ref _transform, ref vertex2.XY, out (vertices + 1)->XY);
                Transform2D.Multiply(ref _transform, ref vertex3.XY, out (vertices + 2)->XY);
                Transform2D.Multiply(ref _transform, ref vertex4.XY, out (vertices + 3)->XY);
            }
            if ((flags & DrawingFlags.ForceCanvasZ) == DrawingFlags.ForceCanvasZ)
            {
                (vertices + 3)->Z = (vertices + 2)->Z = (vertices + 1)->Z = vertices->Z = _Z;
            }
            else
            {
                vertices->Z = vertex1.Z;
                (vertices + 1)->Z = vertex2.Z;
                (vertices + 2)->Z = vertex3.Z;
                (vertices + 3)->Z = vertex4.Z;
            }
            vertices->Color = vertex1.Color;
            (vertices + 1)->Color = vertex2.Color;
            (vertices + 2)->Color = vertex3.Color;
            (vertices + 3)->Color = vertex4.Color;
            if (texture != null && (flags & DrawingFlags.TransformUV1) == DrawingFlags.TransformUV1)
			{
                texture.Transform(ref vertex1.UV1, out vertices->UV1);
                texture.Transform(ref vertex2.UV1, out (vertices + 1)->UV1);
                texture.Transform(ref vertex3.UV1, out (vertices + 2)->UV1);
                texture.Transform(ref vertex4.UV1, out (vertices + 3)->UV1);
            }
            else
            {
                vertices->UV1 = vertex1.UV1;
                (vertices + 1)->UV1 = vertex2.UV1;
                (vertices + 2)->UV1 = vertex3.UV1;
                (vertices + 3)->UV1 = vertex4.UV1;
            }
            BaseTexture brush = _states.BrushTexture;
			if (brush != null && (flags & DrawingFlags.TransformUV2) == DrawingFlags.TransformUV2)
			{
                brush.Transform(ref vertex1.UV2, out vertices->UV2);
                brush.Transform(ref vertex2.UV2, out (vertices + 1)->UV2);
                brush.Transform(ref vertex3.UV2, out (vertices + 2)->UV2);
                brush.Transform(ref vertex4.UV2, out (vertices + 3)->UV2);
            }
            else
            {
                vertices->UV2 = vertex1.UV2;
                (vertices + 1)->UV2 = vertex2.UV2;
                (vertices + 2)->UV2 = vertex3.UV2;
                (vertices + 3)->UV2 = vertex4.UV2;
            }
            *(indices)      = location.BaseIndex;
            *(indices + 1)  = (ushort)(location.BaseIndex + 1);
            *(indices + 2)  = (ushort)(location.BaseIndex + 2);
            *(indices + 3)  = location.BaseIndex;
            *(indices + 4)  = (ushort)(location.BaseIndex + 2);
            *(indices + 5)  = (ushort)(location.BaseIndex + 3);
        }

        public void DrawPrimitives(
			BaseTexture texture,
			Vertex2D[] vertices,
			PrimitiveType primitiveType,
			DrawingFlags flags)
        {
            // -1 as the count means from startVertex to the end of the array.
            this.DrawPrimitives(texture, vertices, 0, -1, primitiveType, flags);
        }

        /// <summary>
        /// Copies a vertex range into one fragment and indexes it in order, 0 to n-1 from
        /// BaseIndex. The count must fit the primitive type, so a TriangleList with 7 vertices is
        /// rejected. SetCanvas runs before the type checks, so a call rejected by those checks has
        /// already selected this canvas and texture.
        /// </summary>
        public unsafe void DrawPrimitives(
			BaseTexture texture,
			Vertex2D[] vertices,
			int startVertex, int vertexCount,
			PrimitiveType primitiveType,
			DrawingFlags flags)
        {
            if (null == vertices) throw new ArgumentNullException("vertices");
            if (vertexCount == -1) vertexCount = vertices.Length - startVertex;
            // A count of zero, given directly or as -1 with startVertex at the end of the array,
            // is rejected before the range check.
            if (vertexCount == 0) throw new ArgumentException("Empty drawing vertex array", "vertexCount");

			if (startVertex < 0 || vertexCount < 0 || startVertex + vertexCount > vertices.Length)
				throw new ArgumentOutOfRangeException(string.Format("User specified vertex range {0}..{1} is out of specified array range 0..{2}",
					startVertex, startVertex + vertexCount, vertices.Length - 1));

			_renderer.SetCanvas(this, texture);
            if (primitiveType == PrimitiveType.Undefined)
            {
                throw new ArgumentException("Unable to draw unknown type of primitives", "primitiveType");
            }

            if (!CheckVertexCountAndPrimitiveType(vertexCount, primitiveType))
            {
                throw new ArgumentException(
                    string.Format("Unable to draw {0} from {1} vertices ", primitiveType, vertexCount), "primitiveType");
            }

            FragmentLocation location;
            _renderer.AllocateFragment(
                new VertexFragment(vertexCount, vertexCount, primitiveType), out location);

            // Positions, depth and UVs are converted by the same flag rules as DrawTriangle. The
            // brush texture comes from _states.
            CopyVertexArrayToFragment(texture, _states.BrushTexture, vertices, startVertex, vertexCount, location.Vertices, flags);

			for (int i = 0; i < vertexCount; i++)
			{
				*(location.Indices + i) = (ushort)(location.BaseIndex + i);
			}
        }

        public void DrawIndexedPrimitives(
			BaseTexture texture,
			Vertex2D[] vertices, 
			int[] indices,
			PrimitiveType primitiveType,
			DrawingFlags flags)
        {
            // Uses the whole vertex array and the whole index array.
            this.DrawIndexedPrimitives(texture, vertices, 0, -1, indices, 0, -1, primitiveType, flags);
        }

        public void DrawIndexedPrimitives(
			BaseTexture texture,
			Vertex2D[] vertices, 
			int startVertex, 
			int vertexCount, 
			int[] indices,
			PrimitiveType primitiveType,
			DrawingFlags flags)
        {
            this.DrawIndexedPrimitives(texture, vertices, startVertex, vertexCount, indices, 0, -1, primitiveType, flags);
        }

        public void DrawIndexedPrimitives(
			BaseTexture texture,
			Vertex2D[] vertices,
			int[] indices, 
			int startIndex,
			int indexCount,
			PrimitiveType primitiveType,
			DrawingFlags flags)
        {
            this.DrawIndexedPrimitives(texture, vertices, 0, -1, indices, startIndex, indexCount, primitiveType, flags);
        }

        /// <summary>
        /// Copies the vertex range into the fragment and writes each caller index plus BaseIndex,
        /// cast to ushort. Index 0 refers to vertices[startVertex], because the copied range starts
        /// at the fragment's first vertex. The index count, not the vertex count, is checked
        /// against the primitive type.
        /// </summary>
        public unsafe void DrawIndexedPrimitives(
			BaseTexture texture,
			Vertex2D[] vertices,
			int startVertex, 
			int vertexCount, 
			int[] indices,
			int startIndex,
			int indexCount,
			PrimitiveType primitiveType,
			DrawingFlags flags)
        {
            if (null == vertices) throw new ArgumentNullException("vertices");
            if (null == indices) throw new ArgumentNullException("indices");
            
            if (vertexCount == -1) vertexCount = vertices.Length - startVertex;
            if (indexCount == -1) indexCount = indices.Length - startIndex;

            if (vertexCount == 0) throw new ArgumentException("Empty drawing vertex array", "vertexCount");
            if (indexCount == 0) throw new ArgumentException("Empty drawing index array", "indexCount");

			if (startVertex < 0 || vertexCount < 0 || startVertex + vertexCount > vertices.Length)
				throw new ArgumentOutOfRangeException(string.Format("User specified vertex range {0}..{1} is out of specified array range 0..{2}",
					startVertex, startVertex + vertexCount - 1, vertices.Length - 1));

			if (startIndex < 0 || indexCount < 0 || startIndex + indexCount > indices.Length)
				throw new ArgumentOutOfRangeException(string.Format("User specified index range {0}..{1} is out of specified array range 0..{2}",
					startIndex, startIndex + indexCount - 1, indices.Length - 1));

			_renderer.SetCanvas(this, texture);
            if (primitiveType == PrimitiveType.Undefined)
            {
                throw new ArgumentException("Unable to draw unknown type of primitives", "primitiveType");
            }

            // For indexed drawing, the primitive count comes from the indices, so this check uses
            // indexCount.
            if (!CheckVertexCountAndPrimitiveType(indexCount, primitiveType))
            {
                throw new ArgumentException(
                    string.Format("Unable to draw {0} from {1} vertices ", primitiveType, vertexCount), "primitiveType");
            }

            FragmentLocation location;
            _renderer.AllocateFragment(
                new VertexFragment(vertexCount, indexCount, primitiveType), out location);

            CopyVertexArrayToFragment(texture, _states.BrushTexture, vertices, startVertex, vertexCount, location.Vertices, flags);

			for (int i = 0; i < indexCount; i++)
			{
				*(location.Indices + i) = (ushort)(location.BaseIndex + indices[startIndex + i]);
			}

		}

        /// <summary>
        /// Shifts the target pointer back by startVertex so one loop variable indexes both arrays.
        /// For example, with startVertex 5, source[5] lands in fragment slot 0. Each flag is
        /// checked per vertex with the same rules as DrawTriangle.
        /// </summary>
        private unsafe void CopyVertexArrayToFragment(BaseTexture texture1, BaseTexture texture2, Vertex2D[] source, int startVertex, int vertexCount, Vertex2D* target, DrawingFlags flags)
        {
            target -= startVertex;
            for (int i = startVertex, c = startVertex + vertexCount; i < c; i++)
            {
				if ((flags & DrawingFlags.SkipXYTransform) == DrawingFlags.SkipXYTransform)
				{
                    target[i].XY = source[i].XY;
				}
				else
				{
                    Transform2D.Multiply(ref _transform, ref source[i].XY, out target[i].XY);
				}

                if ((flags & DrawingFlags.ForceCanvasZ) == DrawingFlags.ForceCanvasZ)
				{
                    target[i].Z = _Z;
                }
                else
                {
                    target[i].Z = source[i].Z;
				}

                target[i].Color = source[i].Color;

                if (texture1 != null && (flags & DrawingFlags.TransformUV1) == DrawingFlags.TransformUV1)
                    texture1.Transform(ref source[i].UV1, out target[i].UV1);
                else
                    target[i].UV1 = source[i].UV1;

                if (texture2 != null && (flags & DrawingFlags.TransformUV2) == DrawingFlags.TransformUV2)
                    texture2.Transform(ref source[i].UV2, out target[i].UV2);
                else
                    target[i].UV2 = source[i].UV2;
            }
        }

        /// <summary>
        /// Checks that the count fits the type: LineList needs an even count, ListStrip at least 2,
        /// TriangleList a multiple of 3, and strips and fans at least 3. For example, 6 vertices
        /// pass as a LineList (3 lines). Types not listed pass without any check.
        /// </summary>
        private bool CheckVertexCountAndPrimitiveType(int vertexCount, PrimitiveType primitiveType)
        {
            switch (primitiveType)
            {
                case PrimitiveType.LineList:
                    return vertexCount % 2 == 0;
                case PrimitiveType.ListStrip:
                    return vertexCount >= 2;
                case PrimitiveType.TriangleList:
                    return vertexCount % 3 == 0;
                case PrimitiveType.TriangleStrip:
                case PrimitiveType.TriangleFan:
                    return vertexCount >= 3;
            }
            return true;
        }

		#endregion
		
		#region Draw primitives :: Texturing

        public void DrawTexture(Rect destRect, BaseTexture texture, ColorU colorTint)
        {
            // Draws the texture's whole Region into destRect.
            this.DrawTexturedRect(destRect, texture, texture.Region, colorTint);
        }

        /// <summary>
        /// srcRect is given in the texture's own region units; texture.Transform turns it into the
        /// UV1 range. The quad is transformed and indexed like the other quads. Unlike DrawSprite,
        /// no brush UV2 is written.
        /// </summary>
        public unsafe void DrawTexturedRect(Rect destRect, BaseTexture texture, Rect srcRect, ColorU colorTint)
        {
            if (null == texture) throw new ArgumentNullException("texture");

            _renderer.SetCanvas(this, texture);

            FragmentLocation location;
            _renderer.AllocateFragment(
                VertexFragment.Quad, out location);

            Rect texRect;
            texture.Transform(ref srcRect, out texRect);

            Vertex2D* vertices = location.Vertices;
            vertices->XY = destRect.LeftTop;
            vertices->Color = colorTint;
            vertices->UV1 = texRect.LeftTop;
            vertices->Z = _Z;

            (vertices + 1)->XY = destRect.RightTop;
            (vertices + 1)->Color = colorTint;
            (vertices + 1)->UV1 = texRect.RightTop;
            (vertices + 1)->Z = _Z;

            (vertices + 2)->XY = destRect.RightBottom;
            (vertices + 2)->Color = colorTint;
            (vertices + 2)->UV1 = texRect.RightBottom;
            (vertices + 2)->Z = _Z;

            (vertices + 3)->XY = destRect.LeftBottom;
            (vertices + 3)->Color = colorTint;
            (vertices + 3)->UV1 = texRect.LeftBottom;
            (vertices + 3)->Z = _Z;

            Transform4Vertices(ref _transform, vertices);

            PopulateQuadIndices(ref location);

        }
		#endregion
		
		#region Draw primitives :: Sprite drawing

        /// <summary>
        /// Stretches the sprite's TransformedRegion over region. When a brush is set it adds brush
        /// UV2, then applies the canvas transform to the four corners. The sprite's origin is not
        /// used here; the point overloads fold it into region.
        /// </summary>
        public unsafe void DrawSprite(Rect region, Sprite sprite, ColorU colorTint)
        {
            if (null == sprite) throw new ArgumentNullException("sprite");

            _renderer.SetCanvas(this, sprite.Texture);

            FragmentLocation location;
            _renderer.AllocateFragment(
                VertexFragment.Quad, out location);

            Rect texRegion = sprite.TransformedRegion;

            Vertex2D* vertices = location.Vertices;
            vertices->XY = region.LeftTop;
            vertices->Color = colorTint;
            vertices->UV1 = texRegion.LeftTop;

            (vertices + 1)->XY = region.RightTop;
            (vertices + 1)->Color = colorTint;
            (vertices + 1)->UV1 = texRegion.RightTop;

            (vertices + 2)->XY = region.RightBottom;
            (vertices + 2)->Color = colorTint;
            (vertices + 2)->UV1 = texRegion.RightBottom;

            (vertices + 3)->XY = region.LeftBottom;
            (vertices + 3)->Color = colorTint;
            (vertices + 3)->UV1 = texRegion.LeftBottom;
            (vertices + 3)->Z = (vertices + 2)->Z = (vertices + 1)->Z = vertices->Z = _Z;

            if (null != _currentBrush)
            {
                FillBrushCoords(vertices); 
            }

            Transform4Vertices(ref _transform, vertices);

            
            PopulateQuadIndices(ref location);
        }

        public void DrawSprite(Vector2 spritePoint, Sprite sprite, ColorU colorTint)
        {
            if (null == sprite) throw new ArgumentNullException("sprite");
            // Moves the sprite back by its origin so the origin lands on spritePoint. For example,
            // point (100,100), origin (8,8) and size (16,16) give a box from (92,92) to (108,108).
            Rect region = Rect.FromBox(
                spritePoint - sprite.Origin,
                sprite.Size);
            this.DrawSprite(region, sprite, colorTint);
        }

        public void DrawSprite(float x, float y, Sprite sprite, ColorU colorTint)
        {
            this.DrawSprite(new Vector2(x, y), sprite, colorTint);
        }
        
        public void DrawSprite(Vector2 spritePoint, Vector2 sizeOverride, Sprite sprite, ColorU colorTint)
        {
            if (null == sprite) throw new ArgumentNullException("sprite");
            // The origin is scaled by the same ratio as the size, so the same relative point lands
            // on spritePoint. For example, origin (8,8) of a 16x16 sprite drawn at 32x32 becomes
            // (16,16).
            Rect region = Rect.FromBox(
                spritePoint - sprite.Origin * (sizeOverride / sprite.Size),
                sizeOverride);
            this.DrawSprite(region, sprite, colorTint);
        }

        public void DrawSprite(float x, float y, float widthOverride, float heightOverride, Sprite sprite, ColorU colorTint)
        {
            this.DrawSprite(new Vector2(x, y), new Vector2(widthOverride, heightOverride), sprite, colorTint);
        }     

        public void DrawSprite(Vector2 point, float rotationAngleRad, Sprite sprite, ColorU colorTint)
        {
            if (null == sprite) throw new ArgumentNullException("sprite");
            this.DrawSprite(point, sprite.Size, rotationAngleRad, sprite, colorTint);
        }

        /// <summary>
        /// Draws a sprite scaled to sizeOverride and rotated by the angle about point, which is
        /// also where the scaled origin lands. The rotation is applied to the corners before the
        /// canvas transform. It therefore works in the same space as the canvas-transform input.
        /// </summary>
        public unsafe void DrawSprite(Vector2 point, Vector2 sizeOverride, float rotationAngleRad, Sprite sprite, ColorU colorTint)
        {
            if (null == sprite) throw new ArgumentNullException("sprite");
            // An empty sprite size returns early. This also keeps the sizeOverride / sprite.Size
            // ratio below from dividing by zero.
            if (sprite.Size.IsEmpty) return;

            _renderer.SetCanvas(this, sprite.Texture);

            FragmentLocation location;
            _renderer.AllocateFragment(
                VertexFragment.Quad, out location);

            Rect screenRect = Rect.FromBox(
                point - (sprite.Origin * (sizeOverride / sprite.Size)),
                sizeOverride);

            Rect texRect = sprite.TransformedRegion;

            Vertex2D* vertices = location.Vertices;
            vertices->XY = screenRect.LeftTop;
            vertices->Color = colorTint;
            vertices->UV1 = texRect.LeftTop;

            (vertices + 1)->XY = screenRect.RightTop;
            (vertices + 1)->Color = colorTint;
            (vertices + 1)->UV1 = texRect.RightTop;

            (vertices + 2)->XY = screenRect.RightBottom;
            (vertices + 2)->Color = colorTint;
            (vertices + 2)->UV1 = texRect.RightBottom;

            (vertices + 3)->XY = screenRect.LeftBottom;
            (vertices + 3)->Color = colorTint;
            (vertices + 3)->UV1 = texRect.LeftBottom;
            (vertices + 3)->Z = (vertices + 2)->Z = (vertices + 1)->Z = vertices->Z = _Z;

            if (null != _currentBrush)
            {
                FillBrushCoords(vertices); 
            }

            Transform2D spriteTransform;

            // The sprite's own rotation is applied first, then the canvas transform, so canvas
            // scaling or rotation applies to the already-rotated quad.
            Transform2D.CreateRotation(rotationAngleRad, ref point, out spriteTransform);
            Transform4Vertices(ref spriteTransform, vertices);
            Transform4Vertices(ref _transform, vertices);

            
            PopulateQuadIndices(ref location);
        }

        public void DrawSprite(float x, float y, float rotationAngleRad, Sprite sprite, ColorU colorTint)
        {
            if (null == sprite) throw new ArgumentNullException("sprite");
            this.DrawSprite(new Vector2(x, y), sprite.Size, rotationAngleRad, sprite, colorTint);
        }

        public void DrawSprite(float x, float y, float widthOverride, float heightOverride, float rotationAngleRad, Sprite sprite, ColorU colorTint)
        {
            this.DrawSprite(new Vector2(x, y), new Vector2(widthOverride, heightOverride), rotationAngleRad, sprite, colorTint);
        }        

        /// <summary>
        /// Passes the sprite's untransformed Region, because the texture overload sends each piece
        /// through DrawTexturedRect, which applies texture.Transform itself.
        /// </summary>
        public void DrawFrame(
            Rect destRegion, 
            Sprite frameSprite, 
            Vector2 frameSize, 
            bool drawCenter,
            ColorU colorTint)
        {
            if (null == frameSprite) throw new ArgumentNullException("frameSprite");
            this.DrawFrame(destRegion, frameSprite.Texture, frameSprite.Region, frameSize, drawCenter, colorTint);
        }

        /// <summary>
        /// Draws a nine-slice frame. Deflate(frameSize) gives an inner rectangle inside both the
        /// destination and the source, and pieces are drawn between the outer and inner edges. The
        /// same frameSize is used on both sides, so borders keep their source size while edges and
        /// centre stretch.
        /// </summary>
        public void DrawFrame(
            Rect destRegion,
            BaseTexture texture,
            Rect sourceRegion,
            Vector2 frameSize,
            bool drawCenter,
            ColorU colorTint)
        {
            if (null == texture) throw new ArgumentNullException("texture");

            // A frame size of zero is allowed and turns off the border pieces on that axis.
            if (frameSize.X < 0 || frameSize.Y < 0)
            {
                throw new ArgumentException("Frame border size shoud be zero or greater");
            }

            Rect destCore = destRegion,
                destInner = destRegion.Deflate(
                    frameSize
                );

            Rect srcCore = sourceRegion,
                srcInner = sourceRegion.Deflate(
                    frameSize
                );

            // Corners are drawn only when both sizes are non-zero. The top and bottom edges need a
            // vertical size, and the left and right edges need a horizontal size.
            bool hasHFrame = frameSize.X != 0;
            bool hasVFrame = frameSize.Y != 0;

            //          Left                        Center                          Right
            //  Top

            if(hasHFrame && hasVFrame)
                this.DrawTexturedRect(new Rect(destCore.Left,  destCore.Top,    destInner.Left,     destInner.Top),
                                        texture, new Rect(srcCore.Left, srcCore.Top,    srcInner.Left,      srcInner.Top),
                                        colorTint);

            if(hasVFrame)
                this.DrawTexturedRect(new Rect(destInner.Left, destCore.Top,    destInner.Right,    destInner.Top),
                                        texture, new Rect(srcInner.Left, srcCore.Top,   srcInner.Right,     srcInner.Top), 
                                        colorTint);

            if(hasHFrame && hasVFrame)
                this.DrawTexturedRect(new Rect(destInner.Right, destCore.Top,    destCore.Right,    destInner.Top),
                                        texture, new Rect(srcInner.Right, srcCore.Top,   srcCore.Right,     srcInner.Top),
                                        colorTint);

            //  Middle

            if(hasHFrame)
                this.DrawTexturedRect(new Rect(destCore.Left,  destInner.Top,   destInner.Left,     destInner.Bottom),
                                        texture, new Rect(srcCore.Left, srcInner.Top,   srcInner.Left,      srcInner.Bottom), 
                                        colorTint);

            if(hasHFrame)
                this.DrawTexturedRect(new Rect(destInner.Right, destInner.Top,  destCore.Right,    destInner.Bottom),
                                        texture, new Rect(srcInner.Right, srcInner.Top, srcCore.Right,     srcInner.Bottom), 
                                        colorTint);

            //  Bottom

            if (hasHFrame && hasVFrame)
                this.DrawTexturedRect(new Rect(destCore.Left,  destInner.Bottom,    destInner.Left,     destCore.Bottom),
                                        texture, new Rect(srcCore.Left, srcInner.Bottom,    srcInner.Left,      srcCore.Bottom), 
                                        colorTint);

            if (hasVFrame)
                this.DrawTexturedRect(new Rect(destInner.Left,  destInner.Bottom,    destInner.Right,    destCore.Bottom),
                                        texture, new Rect(srcInner.Left, srcInner.Bottom,   srcInner.Right,     srcCore.Bottom), 
                                        colorTint);

            if(hasHFrame && hasVFrame)
                this.DrawTexturedRect(new Rect(destInner.Right,  destInner.Bottom,    destCore.Right,     destCore.Bottom),
                                        texture, new Rect(srcInner.Right, srcInner.Bottom,   srcCore.Right,      srcCore.Bottom),
                                        colorTint);



            // The centre piece is drawn only on request, so a frame can be drawn hollow.
            if(drawCenter)
                this.DrawTexturedRect(new Rect(destInner.Left,  destInner.Top,    destInner.Right,   destInner.Bottom),
                                        texture, new Rect(srcInner.Left, srcInner.Top,   srcInner.Right,   srcInner.Bottom),
                                        colorTint);
            
            
        }


		#endregion

		#region Draw primitives :: Sprite entity
        /// <summary>
        /// Gets the entity's point, size, angle, colour and sprite, then draws them with the
        /// rotated, size-override DrawSprite. A null sprite returned by the entity is rejected
        /// there.
        /// </summary>
        public void DrawSpriteEntity(ISpriteEntity spriteEntity)
        {
            if (null == spriteEntity) throw new ArgumentNullException("spriteEntity");

            Vector2 origin, size;
            float angle;
            ColorU color;
            Sprite sprite;

            spriteEntity.QueryParameters(out origin, out size, out angle, out color, out sprite);
            this.DrawSprite(origin, size, angle, sprite, color);
        }

		#endregion

        #region Tessellated drawing

        public void DrawTessellatedSprite(Rect region, Sprite sprite, ColorU colorTint, int splitX, int splitY)
        {
            if (null == sprite) throw new ArgumentNullException("sprite");

            // The sprite's TransformedRegion is already in texture coordinates, so it is used as
            // the UV1 range as it is.
            Rect texRegion = sprite.TransformedRegion;
            DrawTessellatedRegion(ref region, sprite.Texture, ref texRegion, colorTint, splitX, splitY);            
        }

        public void DrawTessellatedTexturedRect(Rect region, BaseTexture texture, Rect sourceRegion, ColorU colorTint, int splitX, int splitY)
        {
            if (null == texture) throw new ArgumentNullException("texture");

            // Unlike DrawTexturedRect, sourceRegion is used as the UV1 range directly, without
            // texture.Transform.
            DrawTessellatedRegion(ref region, texture, ref sourceRegion, colorTint, splitX, splitY);
        }

        public void DrawTessellatedRect(Rect region, ColorU colorTint, int splitX, int splitY)
        {
            // With no texture, Rect.Empty gives the UV1 range.
            Rect nullBrushCoords = Rect.Empty;
            DrawTessellatedRegion(ref region, null, ref nullBrushCoords, colorTint, splitX, splitY);
        }

        /// <summary>
        /// Builds a splitX by splitY grid of points, not cells, over region, row by row, with
        /// (splitX-1)*(splitY-1) cells of two triangles each. For example, splitX 3 and splitY 2
        /// give 6 vertices, 2 cells and 12 indices. UV1 and UV2 are spread evenly over uvRegion and
        /// the brush region. SetCanvas runs before the size check.
        /// </summary>
        private unsafe void DrawTessellatedRegion(ref Rect region, BaseTexture texture, ref Rect uvRegion, ColorU colorTint, int splitX, int splitY)
        {
            this._renderer.SetCanvas(this, texture);

            // At least 2 points per axis are needed to form one cell.
            if (splitX < 2 || splitY < 2)
            {
                throw new ArgumentException("splitX/splitY should be greater than 1");
            }

            int segmentsX = splitX - 1;
            int segmentsY = splitY - 1;
            int totalSegments = segmentsX * segmentsY;

            int totalVertices = splitX * splitY;
            int totalIndices = totalSegments * 6;

            VertexFragment vf = new VertexFragment(totalVertices, totalIndices, PrimitiveType.TriangleList);
            FragmentLocation location;
            _renderer.AllocateFragment(vf, out location);

            Rect brushCoords = (_currentBrush != null) 
                ? _currentBrush.TransformedRegion
                : Rect.Empty;

            Vertex2D* vertices = location.Vertices;

            // Steps are divided by the cell count, not the point count, so the last point of each
            // row lands exactly on the region's right edge.
            Vector2 vertexIters = new Vector2(segmentsX, segmentsY), 
                vertexSteps = region.Size / vertexIters,
                lineStart = region.LeftTop;
            Vector2 uvStep = uvRegion.Size / vertexIters, 
                uvLineStart = uvRegion.LeftTop;
            Vector2 uv2Step = brushCoords.Size / vertexIters,
                uv2LineStart = brushCoords.LeftTop;
            for (int row = 0; row < splitY; row++)
            {
                for (int col = 0; col < splitX; col++)
                {
                    vertices->XY = lineStart;
                    vertices->Z = _Z;
                    vertices->Color = colorTint;
                    vertices->UV1 = uvLineStart;
                    vertices->UV2 = uv2LineStart;
                    lineStart.X += vertexSteps.X;
                    uvLineStart.X += uvStep.X;
                    uv2LineStart.X += uv2Step.X;
                    vertices++;
                }
                // Each row restarts X at the left edge and moves Y down one step, for positions
                // and both UV sets alike.
                lineStart = new Vector2(region.Left, lineStart.Y + vertexSteps.Y);
                uvLineStart = new Vector2(uvRegion.Left, uvLineStart.Y + uvStep.Y);
                uv2LineStart = new Vector2(brushCoords.Left, uv2LineStart.Y + uv2Step.Y);
            }

            // The transform pass is skipped when the transform is identity; the vertices are
            // already in final position.
            if (!_transform.IsEmpty)
                TransformVertices(ref _transform, totalVertices, location.Vertices);

            ushort* indices = location.Indices;

            // For each cell, v1 is its top-left vertex and v2 the vertex below it. The triangles
            // are (v1, v1+1, v2+1) and (v1, v2+1, v2). For example, with splitX 3 the first cell
            // uses base, base+1, base+4 and base, base+4, base+3.
            for (int row = 0; row < segmentsY; row++)
            {
                int v1 = location.BaseIndex + row * splitX;
                int v2 = v1 + splitX;
                for (int col = 0; col < segmentsX; col++)
                {
                    // Triangle #1
                    *indices++ = (ushort)(v1); // v1
                    *indices++ = (ushort)(v1 + 1); // v2
                    *indices++ = (ushort)(v2 + 1); // v4

                    // Triangle #2
                    *indices++ = (ushort)(v1); // v1
                    *indices++ = (ushort)(v2 + 1); // v4
                    *indices++ = (ushort)(v2); // v3

                    // Moving both row pointers on by one steps to the next cell. Each row's base
                    // is recomputed from row * splitX, so nothing carries over between rows.
                    v1++;
                    v2++;
                }
            }
        }

        #endregion

        #region Line drawing

        /// <summary>
        /// Loads the line-strokes texture from an embedded resource, splits it into 1 by
        /// STROKES_IN_TEXTURE sprites and gives each predefined LineStroke one cell, in order 0 to
        /// 7. Styled drawing with the predefined strokes needs this call first.
        /// </summary>
        internal static void LoadLineStrokes()
        {
            _lineStrokesTexture = new Texture("Vortex.Drawing.Files.line_strokes.png");
            SpriteGrid strokeSprites = _lineStrokesTexture.ToGrid(1, STROKES_IN_TEXTURE);
            LineStroke.Solid = new LineStroke(strokeSprites[0]);
            LineStroke.Dual = new LineStroke(strokeSprites[1]);
            LineStroke.Smooth = new LineStroke(strokeSprites[2]);
            LineStroke.TinyDashed = new LineStroke(strokeSprites[3]);
            LineStroke.Dashed = new LineStroke(strokeSprites[4]);
            LineStroke.CombinedDashed = new LineStroke(strokeSprites[5]);
            LineStroke.DotDashed = new LineStroke(strokeSprites[6]);
            LineStroke.Dotted = new LineStroke(strokeSprites[7]);
        }

        /// <summary>
        /// The predefined strokes are set to null before the texture is disposed, so none of them
        /// points at the disposed texture afterwards. The texture is disposed without a null check,
        /// so LoadLineStrokes must have run before.
        /// </summary>
        internal static void FreeLineStrokes()
        {
            LineStroke.Solid = null;
            LineStroke.Dual = null;
            LineStroke.Smooth = null;
            LineStroke.TinyDashed = null;
            LineStroke.Dashed = null;
            LineStroke.CombinedDashed = null;
            LineStroke.DotDashed = null;
            LineStroke.Dotted = null;

            _lineStrokesTexture.Dispose();
        }

        #region Basic shapes with line styles



        public void DrawLine(float startX, float startY, float endX, float endY, LineStyle style, ColorU colorTint)
        {
            this.DrawLine(
                new Vector2(startX, startY),
                new Vector2(endX, endY),
                style,
                colorTint);
        }

        /// <summary>
        /// Draws one segment as a textured quad. Both endpoints are transformed first, so the
        /// thickness is in output units and is not scaled by the canvas transform. The quad reaches
        /// style.Width on each side of the line. UV1.X runs from _strokePosition to a value
        /// advanced by the line length, so the pattern repeats along the line.
        /// </summary>
        public unsafe void DrawLine(Vector2 start, Vector2 end, LineStyle style, ColorU colorTint)
        {
            if (null == style) throw new ArgumentNullException("style");

            // Outside BeginStroke/EndStroke, every line starts its pattern at 0. Inside, it
            // continues from where the previous segment ended.
            if (!_preserveStroke)
            {
                _strokePosition = 0f;
            }

            Transform2D.Multiply(ref this._transform, ref start, out start);
            Transform2D.Multiply(ref this._transform, ref end, out end);

            Vector2 toEnd;
            Vector2.Subtract(ref end, ref start, out toEnd);

            float length = toEnd.Magnitude;

            // A zero-length line draws nothing and does not advance the stroke position.
            if (length > 0.0f)
            {
                Vector2 u = toEnd * (1.0F / length);
                // w is the unit direction turned a quarter turn and scaled by the width. Start+w
                // and start-w form the two long sides of the quad.
                Vector2 w = new Vector2(u.Y, -u.X) * style.Width;

                LineStroke stroke = style.Stroke;
                Sprite strokeSprite = stroke.PatternProvider.ToSprite();
                Rect spriteRegion = strokeSprite.TransformedRegion;

                this._renderer.SetCanvas(this, strokeSprite.Texture);
                FragmentLocation location;
                this._renderer.AllocateFragment(VertexFragment.Quad, out location);

                Vertex2D* vertices = location.Vertices;
                vertices->XY = start + w;
                vertices->Z = _Z;
                vertices->Color = colorTint;
                vertices->UV1 = new Vector2(_strokePosition, spriteRegion.Bottom);

                (vertices + 1)->XY = start - w;
                (vertices + 1)->Z = _Z;
                (vertices + 1)->Color = colorTint;
                (vertices + 1)->UV1 = new Vector2(_strokePosition, spriteRegion.Top);

                // The advance is length / (2 * Width) * sprite height * InvSize.X. For example,
                // length 100 and Width 2 give 25 units, times a sprite height of 8 gives 200,
                // which is then multiplied by InvSize.X.
                _strokePosition += (length / (style.Width * 2.0f) * strokeSprite.Size.Y * strokeSprite.Texture.InvSize.X);

                (vertices + 2)->XY = end - w;
                (vertices + 2)->Z = _Z;
                (vertices + 2)->Color = colorTint;
                (vertices + 2)->UV1 = new Vector2(_strokePosition, spriteRegion.Top);

                (vertices + 3)->XY = end + w;
                (vertices + 3)->Z = _Z;
                (vertices + 3)->Color = colorTint;
                (vertices + 3)->UV1 = new Vector2(_strokePosition, spriteRegion.Bottom);

                // The corners go in order start+w, start-w, end-w, end+w, so the standard
                // two-triangle quad indices cover the whole segment.
                PopulateQuadIndices(ref location);
            }
        }

        public void DrawRect(float x, float y, float width, float height, LineStyle style, ColorU colorTint)
        {
            this.DrawRect(Rect.FromBox(x, y, width, height), style, colorTint);
        }

        /// <summary>
        /// Draws the four edges as separate styled lines without BeginStroke, so each edge starts
        /// its pattern again at 0. Unlike the plain outline DrawRect, the right and bottom edges
        /// are not moved in by a pixel.
        /// </summary>
        public void DrawRect(Rect rect, LineStyle style, ColorU colorTint)
        {
            this.DrawLine(rect.LeftTop, rect.RightTop, style, colorTint);
            this.DrawLine(rect.RightTop, rect.RightBottom, style, colorTint);
            this.DrawLine(rect.RightBottom, rect.LeftBottom, style, colorTint);
            this.DrawLine(rect.LeftBottom, rect.LeftTop, style, colorTint);
        }
  
        
        public void DrawEllipse(float x, float y, float width, float height, LineStyle style, ColorU colorTint)
        {
            this.DrawEllipse(Rect.FromBox(x, y, width, height), style, colorTint);
        }

        public void DrawEllipse(Rect rect, LineStyle style, ColorU colorTint)
        {
            // The ellipse becomes a closed styled polygon of 64 points placed in rect. The shared
            // offset buffer is read in full before it could be reused.
            this.DrawPolygon(this.PrepareEllipseOffsets(rect), style, colorTint);
        }



        public void DrawPolyline(Vector2[] points, LineStyle style, ColorU colorTint)
        {
            this.DrawPolyline(points, 0, -1, style, colorTint);
        }

        public void DrawPolyline(Vector2[] points, int startElement, int elementCount, LineStyle style, ColorU colorTint)
        {
            // -1 as the count means to the end of the array; the last argument picks open (false)
            // or closed.
            this.DrawPolyline(points, startElement, elementCount, style, colorTint, false);
        }

        public void DrawPolygon(Vector2[] points, LineStyle style, ColorU colorTint)
        {
            this.DrawPolygon(points, 0, -1, style, colorTint);
        }

        public void DrawPolygon(Vector2[] points, int startElement, int elementCount, LineStyle style, ColorU colorTint)
        {
            this.DrawPolyline(points, startElement, elementCount, style, colorTint, true);
        }

        /// <summary>
        /// Builds the whole polyline as one triangle list. Each segment has 5 vertices
        /// (start±width, end±width, end centre) and a 6-index quad, and 3-index joint triangles
        /// follow all the quads. For example, 4 open points give 15 vertices and 24 indices, 18 for
        /// quads plus 6 for 2 joints. The points are not passed through _transform.
        /// </summary>
        public unsafe void DrawPolylineExperimental(Vector2[] points, int startElement, int elementCount, LineStyle style, ColorU colorTint, bool joinFirstAndLast)
        {
            _renderer.SetCanvas(this, style.Stroke.PatternProvider.ToSprite().Texture);

            // Amount of joints to construct. When user defines own bounding polylines
            // we don't need to add additional joint, so connectionsCount = elementCount - 1,
            // otherwise it's elementCount
            int joinCount = elementCount - (joinFirstAndLast ? 0 : 1);

            // 6 quad indices per segment plus 3 per joint make 9 each. An open line has one joint
            // fewer, hence the minus 3.
            VertexFragment vfragment = new VertexFragment(
                //vertexCount:
                joinCount * 5, 
                //triangleCount:
                joinCount * 9 - (joinFirstAndLast ? 0 : 3), 
                //primitiveType:
                PrimitiveType.TriangleList);
                
            LineStroke stroke = style.Stroke;
            Sprite strokeSprite = stroke.PatternProvider.ToSprite();
            Rect spriteRegion = strokeSprite.TransformedRegion;

            ThickLineContext context;
            context.TopCoord = spriteRegion.Top;
            context.CenterCoord = spriteRegion.CenterY;
            context.BottomCoord = spriteRegion.Bottom;
            // StrokeFactor turns a length in pixels into a UV distance along the pattern. The
            // start offset is negative, so the pattern begins part-way back from the first point.
            context.StrokeFactor = spriteRegion.Height / style.Width * 0.5f;
            context.LineWidth = style.Width;
            context.StrokeOffset = -style.Width * context.StrokeFactor * 0.5f;
            context.LineHalfWidth = style.Width * 0.5f;

            FragmentLocation location;
            _renderer.AllocateFragment(vfragment, out location);

            for (int i = 0; i < elementCount - 1; i++)
            {
                // The context is passed by ref, so each segment begins its UV run where the
                // previous one ended.
                AddPolylineSegment(ref location, ref context, i, points[startElement + i], points[startElement + i + 1], colorTint);
            }

            if (joinFirstAndLast)
            {
                AddPolylineSegment(ref location, ref context, elementCount - 1, points[startElement + elementCount - 1], points[startElement], colorTint);
            }

            // Add joints


            ushort* jointIndices = location.Indices + joinCount * 6;
            // Joints link each segment to the next. For a closed line, one more joint links the
            // last segment to the first.
            for (int i = 0; i < joinCount - 1; i++)
            {
                AddPolylineSegmentJoint(jointIndices, location.Vertices, location.BaseIndex, i, i + 1);
                jointIndices += 3;
            }
            if (joinFirstAndLast)
            {
                AddPolylineSegmentJoint(jointIndices, location.Vertices, location.BaseIndex, elementCount - 1, 0);
            }
        }

        /// <summary>
        /// Writes segment number segment into slots segment*5 (vertices) and segment*6 (indices) of
        /// the shared fragment. The triangles are (0,2,1) and (1,2,3), and UV1.X advances by
        /// StrokeFactor * length through the ref context. Vertices are written only when length is
        /// positive; the six indices are written in every case.
        /// </summary>
        private unsafe void AddPolylineSegment(ref FragmentLocation location, ref ThickLineContext context, int segment, Vector2 start, Vector2 end, ColorU color)
        {
            // Some defs first
            Vertex2D* vertices  = location.Vertices + segment * 5;
            ushort* indices     = location.Indices + segment * 6;
            int indexBase       = location.BaseIndex + segment * 5;

            // We need to achieve joints however
            Vector2 toEnd = end - start;
            float length = toEnd.Length();
            Vector2 u = toEnd * (1.0f / length);
            Vector2 v = new Vector2(u.Y, -u.X);

            if (length > 0.0f)
            {
                // The offset is the full LineWidth on each side, so the strip is twice LineWidth
                // across.
                Vector2 width = v * context.LineWidth;

                vertices->XY = start + width;
                vertices->Z = _Z;
                vertices->Color = color;
                vertices->UV1 = new Vector2(context.StrokeOffset, context.TopCoord);

                (vertices + 1)->XY = start - width;
                (vertices + 1)->Z = _Z;
                (vertices + 1)->Color = color;
                (vertices + 1)->UV1 = new Vector2(context.StrokeOffset, context.BottomCoord);

                // The UV advance is taken between the start and end vertices, so the pattern
                // stretches with the segment length.
                context.StrokeOffset += (context.StrokeFactor * length);

                (vertices + 2)->XY = end + width;
                (vertices + 2)->Z = _Z;
                (vertices + 2)->Color = color;
                (vertices + 2)->UV1 = new Vector2(context.StrokeOffset, context.TopCoord);

                (vertices + 3)->XY = end - width;
                (vertices + 3)->Z = _Z;
                (vertices + 3)->Color = color;
                (vertices + 3)->UV1 = new Vector2(context.StrokeOffset, context.BottomCoord);

                (vertices + 4)->XY = end;
                (vertices + 4)->Z = _Z;
                (vertices + 4)->Color = color;
                (vertices + 4)->UV1 = new Vector2(context.StrokeOffset, context.CenterCoord);
            }

            *(indices) = (ushort)(indexBase);
            *(indices + 1) = (ushort)(indexBase + 2);
            *(indices + 2) = (ushort)(indexBase + 1); // Inversed!

            *(indices + 3) = (ushort)(indexBase + 1);
            *(indices + 4) = (ushort)(indexBase + 2);
            *(indices + 5) = (ushort)(indexBase + 3);

            
        }

        /// <summary>
        /// Picks which side gets the filler triangle between two segments. Each segment's direction
        /// is taken from vertex 2 minus vertex 0, and Atan2(dot, sin) is compared against ±1.610.
        /// For two segments in the same direction, dot &gt; 0 and sin = 0, so the result is about
        /// 1.5708 and the + side is used.
        /// </summary>
        private unsafe void AddPolylineSegmentJoint(ushort* jointIndices, Vertex2D* vertices, int baseIndex, int segment1, int segment2)
        {
            int iv1 = baseIndex + segment1 * 5;
            int iv2 = baseIndex + segment2 * 5;

            Vector2 v00 = vertices[segment1 * 5 + 2].XY - vertices[segment1 * 5].XY;
            Vector2 v01 = vertices[segment2 * 5 + 2].XY - vertices[segment2 * 5].XY;
            // Angle between two vectors 
            float vecDot = v00.Dot(v01);
            float vecSin = new Vector2(-v00.Y, v00.X).Dot(v01);
            float vectorAngle = (float)Math.Atan2(vecDot, vecSin);

            // Inside the range, the triangle joins the first segment's end+width, the second's
            // start+width and the shared centre. Outside it, the triangle uses the two -width
            // corners and the centre.
            if (vectorAngle < 1.610F && vectorAngle > -1.610F)
            {
                // tip to tip

                *(jointIndices) = (ushort)(iv1 + 2);
                *(jointIndices + 1) = (ushort)(iv2);
                *(jointIndices + 2) = (ushort)(iv1 + 4);
                
            }
            else
            {
                // back to back

                *(jointIndices) = (ushort)(iv1 + 3);
                *(jointIndices + 1) = (ushort)(iv2 + 1);
                *(jointIndices + 2) = (ushort)(iv1 + 4);
            }
        }

        /// <summary>
        /// Body of the styled polyline and polygon. It validates like the plain version, except
        /// that fewer than 2 points draw nothing instead of throwing. Each pair of points is drawn
        /// as its own quad by the styled DrawLine, with no joints. BeginStroke and EndStroke keep
        /// one pattern running along the whole path.
        /// </summary>
        private void DrawPolyline(Vector2[] points, int startElement, int elementCount, LineStyle style, ColorU colorTint, bool connectLastWithFirst)
        {
            if (null == points) throw new ArgumentNullException("points");
            if (startElement < 0 || startElement >= points.Length)
            {
                throw new ArgumentException("startElement", "Start element is out of array index");
            }
            if (elementCount == -1)
            {
                elementCount = points.Length - startElement;
            }
            else if (startElement + elementCount > points.Length)
            {
                throw new ArgumentException("elementCount", "End element is out of array index");
            }
            if (elementCount > 1)
            {
                BeginStroke();
                for (int i = 0; i < elementCount - 1; i++)
                {
                    this.DrawLine(
                        points[startElement + i],
                        points[startElement + i + 1],
                        style,
                        colorTint);
                }
                if (connectLastWithFirst)
                {
                    this.DrawLine(
                        points[startElement + elementCount - 1],
                        points[startElement],
                        style,
                        colorTint);
                }
                EndStroke();
            }
        }

        /// <summary>
        /// Clears the flag only. The next styled line drawn outside a stroke resets _strokePosition
        /// itself.
        /// </summary>
        private void EndStroke()
        {
            _preserveStroke = false;
        }

        /// <summary>
        /// Starts the pattern at 0 for the first segment and lets the following segments continue
        /// it.
        /// </summary>
        private void BeginStroke()
        {
            _preserveStroke = true;
            _strokePosition = 0f;
        }

        #endregion


        #endregion


        #region Fields

        /// <summary>
        /// Current render-state values; the state property setters write into this object.
        /// </summary>
        private CanvasStates _states = new CanvasStates();
        /// <summary>
        /// Bits for each state changed since the bits were last reset through the internal
        /// StateChanges setter.
        /// </summary>
        private CanvasStateChanges _stateChanges = CanvasStateChanges.None;
        /// <summary>
        /// Depth written into vertices by the shapes that use the canvas depth. It is not tracked
        /// as a state change.
        /// </summary>
        private float      _Z = DEFAULT_Z;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the target, renderer and device, and subscribes to OnCreateSurface so the cached
        /// size follows a recreated surface. It reads the first extent before SetDefaults so Size
        /// and Region are valid from the start.
        /// </summary>
        internal Canvas2D(IDrawingTarget target, Renderer2D renderer)
		{
			_target = target;
			_renderer = renderer;
			_device = renderer.Device;

			_target.OnCreateSurface += delegate(IDrawingTarget t) 
			{
				this.UpdateCanvasExtent();
			};
            this.UpdateCanvasExtent();
            
            this.SetDefaults();
        }



		/// <summary>
		/// Reads the target size and rebuilds _region from the origin to that size, so Region
		/// always starts at (0,0).
		/// </summary>
		private void UpdateCanvasExtent()
		{
			_size = (Vector2)_target.Size;
			_region = new Rect(Vector2.Zero, _size);
		}

        #endregion

        #region Render states

        private void AddStateChanges(CanvasStateChanges changes)
        {
            // OR-ing adds bits without clearing others, so several changes pile up until the flags
            // are reset.
            _stateChanges |= changes;
        }

        internal bool HasStateChanges
        {
            get { return _stateChanges != CanvasStateChanges.None; }
        }

        internal CanvasStateChanges StateChanges
        {
            get { return _stateChanges; }
            set { _stateChanges = value; }
        }

        internal CanvasStates States
        {
            get
            {
                return _states;
            }
        }

        /// <summary>
        /// Writes the brush region's corners into UV2 of four vertices in left-top, right-top,
        /// right-bottom, left-bottom order, matching the quad builders. The callers check that
        /// _currentBrush is non-null first.
        /// </summary>
        private unsafe void FillBrushCoords(Vertex2D* vertices)
        {
            Rect brushCoords = _currentBrush.TransformedRegion;
            vertices->UV2 = brushCoords.LeftTop;
            (vertices + 1)->UV2 = brushCoords.RightTop;
            (vertices + 2)->UV2 = brushCoords.RightBottom;
            (vertices + 3)->UV2 = brushCoords.LeftBottom;
        }

        #endregion



        /// <summary>
        /// Resets the brush, every render state, Z and the transform, all through their properties.
        /// Brush and the two shaders always raise change flags. The other states raise flags only
        /// if their value actually changes. The transform stack is left as it is.
        /// </summary>
        public void SetDefaults()
        {
            // Default brush
            this.Brush = CanvasBrush.Default;

            // Default states using properties
            this.AlphaTest = AlphaTest.Always;
            this.ZEffect = ZEffect.None;
            this.PixelShader = PixelShader.Default;
            this.VertexShader = VertexShader.Default;
            this.Blending = Blending.Normal;
            this.Clipping = Clipping.None;
            this.Z = DEFAULT_Z;
            // Default world and view transformations are just identity (no transformations)
            this.ResetTransform();
        }



		#region Change properties
        /// <summary>
        /// Gets <see cref="IDrawingTarget"/> target object
        /// </summary>
		public IDrawingTarget Target 
		{
			get { return _target; }
        }

        /// <summary>
        /// Size and Region show the target's size as of the last UpdateCanvasExtent, not a fresh
        /// read.
        /// </summary>
        public Vector2 Size
        {
            get { return _size; }
        }

        public Rect Region
        {
            get { return _region; }
        }

        public float Width
        {
            get { return _size.X; }
        }

        public float Height
        {
            get { return _size.Y; }
        }
		#endregion
		
		#region Clearing methods
		/// <summary>
		/// SetCanvas and Flush come first so batched drawing queued before the clear is drawn
		/// before it, keeping call order. Passing null for the rectangle clears the whole target.
		/// </summary>
		public void Clear(ColorU color)
        {
            _renderer.SetCanvas(this);
            _renderer.Flush();
			_device.ApiRef.Clear(null, D3DClearFlags.Target, (uint)color, 0, 0);
        }

        /// <summary>
        /// Clears only the depth buffer; the colour argument is 0 and is not used by this clear.
        /// </summary>
        public void Clear(float z)
        {
            _renderer.SetCanvas(this);
            _renderer.Flush();
            _device.ApiRef.Clear(null, D3DClearFlags.ZBuffer, 0, z, 0);
        }

        public void Clear(ColorU color, float z)
        {
            _renderer.SetCanvas(this);
            _renderer.Flush();
            _device.ApiRef.Clear(null, D3DClearFlags.ZBufferTarget, (uint)color, z, 0);
        }

		/// <summary>
		/// The region versions clear only the given System.Drawing.Rectangle, after the same flush.
		/// </summary>
		public void Clear(Rectangle region, ColorU color)
        {
            _renderer.SetCanvas(this);
            _renderer.Flush();
			_device.ApiRef.Clear(region, D3DClearFlags.Target, (uint)color, 0, 0);
        }

        public void Clear(Rectangle region, float z)
        {
            _renderer.SetCanvas(this);
            _renderer.Flush();
            _device.ApiRef.Clear(region, D3DClearFlags.ZBuffer, 0, z, 0);
        }

		public void Clear(Rectangle region, ColorU color, float z)
        {
            _renderer.SetCanvas(this);
            _renderer.Flush();
			_device.ApiRef.Clear(region, D3DClearFlags.ZBufferTarget, (uint)color, z, 0);
        }
		
		#endregion
		
		#region Mutators

        #region Z-Position

        /// <summary>
        /// Affects only vertices built after the change; shapes already in the batch keep their
        /// depth.
        /// </summary>
        public float Z
        {
            get
            {
                return _Z;
            }
            set
            {
                _Z = value;
            }
        }

        #endregion
		#region Shaders
        /// <summary>
        /// The shader setters raise their change flag even when the same shader is set again.
        /// </summary>
        public VertexShader VertexShader 
		{
			get { return _states.VertexShader; }
			set
			{
				_states.VertexShader = value;
                this.AddStateChanges(CanvasStateChanges.VertexShader);
			}
		}

		public PixelShader PixelShader
		{
			get { return _states.PixelShader; }
			set
			{
				_states.PixelShader = value;
                this.AddStateChanges(CanvasStateChanges.PixelShader);
			}
        }
        #endregion Shaders

		#region Other states
		/// <summary>
		/// Blending, AlphaTest, ZEffect and Clipping raise their flags only when the value actually
		/// changes.
		/// </summary>
		public Blending Blending
		{
			get { return _states.Blending; }			
			set
			{
				if(_states.Blending != value)
				{
					_states.Blending = value;
                    this.AddStateChanges(CanvasStateChanges.Blending);
				}
			}
		}

        /// <summary>
        /// Setting a brush also stores its Pattern as the brush texture in _states, and null clears
        /// it. The flag is raised on every set.
        /// </summary>
        public CanvasBrush Brush
        {
            get
            {
                return _currentBrush;
            }
            set
            {
                _currentBrush = value;
                _states.BrushTexture = (_currentBrush != null) 
                    ? _currentBrush.Pattern 
                    : null;
                this.AddStateChanges(CanvasStateChanges.BrushTexture);
            }
        }

		public AlphaTest AlphaTest
		{
			get { return _states.AlphaTest; }
			set
			{
				if(value != _states.AlphaTest)
				{
					_states.AlphaTest = value;
                    this.AddStateChanges(CanvasStateChanges.AlphaTest);
				}
			}
		}
		
		public ZEffect ZEffect
		{
			get { return _states.ZEffect; }
			set
			{
				if(value != _states.ZEffect)
				{
					_states.ZEffect = value;
                    this.AddStateChanges(CanvasStateChanges.ZEffect);
				}
			}
		}

		public Clipping Clipping
		{
			get { return _states.Clipping; }
			set
			{
				if(_states.Clipping != value)
				{
					_states.Clipping = value;
                    this.AddStateChanges(CanvasStateChanges.Clipping);
				}
			}
		}

		/// <summary>
		/// Each sampler has its own change bit: index n sets Texture0 shifted left by n, so sampler
		/// 2 sets Texture0 &lt;&lt; 2.
		/// </summary>
		public BaseTexture this[int samplerIndex]
		{
			get
			{
				CheckSamplerIndex(samplerIndex);
				return _states.Textures[samplerIndex];
			}
			set 
			{
				CheckSamplerIndex(samplerIndex);
				_states.Textures[samplerIndex] = value;
				this.AddStateChanges((CanvasStateChanges)((int)CanvasStateChanges.Texture0 << samplerIndex));
			}
		}

		/// <summary>
		/// Valid indices run from 0 to Textures.Length - 1; any other value throws before the array
		/// is used.
		/// </summary>
		private void CheckSamplerIndex(int samplerIndex)
		{
			if(samplerIndex < 0 || samplerIndex >= _states.Textures.Length)
			{
				throw new ArgumentException("Texture sampler index should be within range 0.." + _states.Textures.Length, "samplerIndex");
			}
		}
		#endregion
        #endregion
        #region State scope routines

        /// <summary>
        /// Closing a scope opened on the canvas itself has nothing to undo here.
        /// </summary>
        protected override void CloseScope()
        {
        }

        /// <summary>
        /// Lets the StateScope base work on this canvas.
        /// </summary>
        protected override Canvas2D ReferredCanvas
        {
            get { return this; }
        }
        #endregion



        #region User nested

        /// <summary>
        /// Default fallback char for glyphs a font does not have; it is shared by all canvases.
        /// </summary>
        private static Char _missingCharCode = '?';

        /// <summary>
        /// One wrapped line: where it starts in the text, how many chars it has and its width,
        /// which includes LetterSpacing after each char.
        /// </summary>
        private struct TextLineInfo
        {
            public int StartIndex;
            public int CharCount;
            public float LineWidth;

            public bool IsEmpty
            {
                get { return this.CharCount == 0; }
            }

            /// <summary>
            /// Copies only the count and width; StartIndex is kept, so a break point can be applied
            /// to the line that owns the start.
            /// </summary>
            public void SetCheckPoint(ref Canvas2D.TextLineInfo info)
            {
                this.CharCount = info.CharCount;
                this.LineWidth = info.LineWidth;
            }
        }

        /// <summary>
        /// Shared result list of BreakTextIntoLines; it is cleared at the start of each wrap.
        /// </summary>
        private static List<Canvas2D.TextLineInfo> _textLines = new List<TextLineInfo>();

        /// <summary>
        /// Precomputed data for the ellipse methods: 64 rim points in the unit square, and fragment
        /// shapes for the outline (64 vertices, 128 indices) and for the fill (65 vertices, 192
        /// indices).
        /// </summary>
        private static class EllipseDrawInfo
        {
            public const int ELLIPSE_SEGMENTS = 64;

            private static Vector2[] _ellipseSegments;
            private static VertexFragment _ellipseFragment;
            private static VertexFragment _filledEllipseFragment;

            static EllipseDrawInfo()
            {
                _ellipseFragment = new VertexFragment(ELLIPSE_SEGMENTS, ELLIPSE_SEGMENTS << 1, PrimitiveType.LineList);
                _filledEllipseFragment = new VertexFragment(ELLIPSE_SEGMENTS + 1, ELLIPSE_SEGMENTS * 3, PrimitiveType.TriangleList);

                _ellipseSegments = new Vector2[ELLIPSE_SEGMENTS];
                // The step is a full turn split into 64 equal angles, so the last point stops one
                // step before the first and the loops close by index wrap.
                float angle = 0f, angleStep = (float)(Math.PI * 2.0 / ELLIPSE_SEGMENTS);
                for (int i = 0; i < ELLIPSE_SEGMENTS; i++)
                {
                    // Each point on the unit circle is multiplied by Vector2.Unit.Half and then
                    // offset by it. At i = 0, for example, the circle point is (1, 0) before that
                    // step.
                    _ellipseSegments[i] = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle))
                        * Vector2.Unit.Half + Vector2.Unit.Half;
                    angle += angleStep;
                }
            }

            public static Vector2[] EllipseSegments
            {
                get
                {
                    return _ellipseSegments;
                }
            }

            public static VertexFragment EllipseFragment
            {
                get
                {
                    return _ellipseFragment;
                }
            }

            public static VertexFragment FilledEllipseFragment
            {
                get
                {
                    return _filledEllipseFragment;
                }
            }
        }

        private struct ThickLineContext
        {
            public float StrokeOffset;
            public float StrokeFactor;
            public float TopCoord;
            public float CenterCoord;
            public float BottomCoord;
            public float LineWidth;
            public float LineHalfWidth;
        }
        #endregion
    }
}
