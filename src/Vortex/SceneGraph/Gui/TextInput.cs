/*
 * A single-line editable text field built on Label. The Text setter is the one gate for every
 * change: it strips newlines, carriage returns and tabs, truncates to MaxTextLength, saves the
 * previous text and cursor for a one-step undo, and re-clamps the cursor. InsertText, InsertChar,
 * DoBackspace and DoDelete each build a new string around the cursor, assign it to Text, then move
 * the cursor. Drawing and mouse hit-testing both use GetTextRegion, GetTextDrawingPoint and
 * FindFirstCharIndex, so a click maps to the glyphs as drawn. Update advances the caret blink
 * timer only while focused.
 */
using System;
using System.Windows.Forms;
using Vortex.Drawing;
using Vortex.Input;
using Vortex.SceneGraph.CSS;

namespace Vortex.SceneGraph.Gui
{
    public class TextInput : Label
    {
        /// <summary>
        /// These are the characters CleanupText removes from any assigned or inserted text.
        /// </summary>
        private char[] CHARS_TO_IGNORE = new char[] { '\n', '\r', '\t' };

        protected int _maxTextLength = 260;
        protected int _cursorPosition = 0;
        /// <summary>
        /// Any cursor move resets this to 0, which keeps the caret visible right after input.
        /// </summary>
        protected float _inputTime = 0;
        protected float _cursorBlinkTime = 0.6f;
        /// <summary>
        /// A null value means there is nothing to undo. Only one previous state is kept.
        /// </summary>
        protected string _undoText = null;
        protected int _undoCursorPosition = 0;

        public TextInput()
        {
            IsFocusable = true;
        }

        public int MaxTextLength
        {
            get { return _maxTextLength; }
            set
            {
                // Lowering the limit below the current length truncates through the Text setter,
                // which also records an undo step.
                if (value < 1) throw new ArgumentException("Max text length should be at least 1.", "MaxTextLength");

                if (_maxTextLength != value)
                {
                    _maxTextLength = value;

                    if (Text.Length > _maxTextLength)
                    {
                        Text = Text.Substring(0, _maxTextLength);
                    }
                }
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                // A null value skips cleanup and truncation and is passed to the base as is.
                string arg = value;

                if (null != arg)
                {
                    arg = CleanupText(arg);

                    if (arg.Length > MaxTextLength)
                    {
                        arg = arg.Substring(0, MaxTextLength);
                    }           
                }

                // Undo is recorded only when the text actually changes, so it always holds the
                // previous distinct text.
                if (base.Text != arg)
                {
                    PreserveUndo();
                    base.Text = arg;
                    // The cursor is re-clamped because shorter text can leave it past the end.
                    MoveCursorTo(CursorPosition);
                }
            }
        }

        public int CursorPosition
        {
            get { return _cursorPosition; }
            set { MoveCursorTo(value); }
        }

        public float CursorBlinkTime
        {
            get { return _cursorBlinkTime; }
            // The value is clamped to the range 0.05 to 2.0. For example, 5 becomes 2.0 and 0
            // becomes 0.05.
            set { _cursorBlinkTime = Math.Max(Math.Min(value, 2.0f), 0.05f); }
        }

        protected internal override void ProcessChar(KeyboardEventInfo eventInfo)
        {
            // Control characters below 32 never reach the text here. Editing keys are handled in
            // ProcessKeyDown instead.
            if (eventInfo.Char >= 32)
            {
                InsertChar(eventInfo.Char);
            }

            base.ProcessChar(eventInfo);
        }

        protected internal override void ProcessKeyDown(KeyboardEventInfo eventInfo)
        {
            switch (eventInfo.Key)
            {
                case VirtualKey.Left:
                    MoveCursor(-1);
                    break;
                case VirtualKey.Right:
                    MoveCursor(+1);
                    break;
                case VirtualKey.Home:
                    MoveCursorTo(0);
                    break;
                case VirtualKey.End:
                    MoveCursorTo(Text.Length);
                    break;
                case VirtualKey.Delete:
                    DoDelete();
                    break;
                case VirtualKey.Backspace:
                    DoBackspace();
                    break;
                case VirtualKey.V:
                    // Only Ctrl+V pastes and only Ctrl+Z undoes. A plain V or Z arrives as a
                    // character through ProcessChar.
                    if (eventInfo.IsControlDown)
                    {
                        PasteFromClipboard();
                    }
                    break;
                case VirtualKey.Z:
                    if (eventInfo.IsControlDown)
                    {
                        Undo();
                    }
                    break;
            }

            base.ProcessKeyDown(eventInfo);
        }

        private void Undo()
        {
            if (null != _undoText)
            {
                // The current text becomes the new undo state, so pressing Ctrl+Z again swaps
                // back: undo toggles between the two latest texts.
                string undoText = _undoText;
                int undoCursorPosition = _undoCursorPosition;

                _undoText = Text;
                _undoCursorPosition = CursorPosition;

                Text = undoText;
                // The cursor is set after the text, because the Text setter moves the cursor as it
                // clamps it.
                MoveCursorTo(undoCursorPosition);
            }
        }

        private void PreserveUndo()
        {
            _undoText = Text;
            _undoCursorPosition = CursorPosition;
        }

        private void PasteFromClipboard()
        {
            try
            {
                // WinForms clipboard access needs an STA thread. Any exception is logged and the
                // paste is dropped instead of propagating.
                IDataObject data = Clipboard.GetDataObject();
                
                // Unicode text is preferred over plain text when both formats are present.
                if (data.GetDataPresent(DataFormats.UnicodeText))
                {
                    InsertText(data.GetData(DataFormats.UnicodeText).ToString());
                }
                else if (data.GetDataPresent(DataFormats.Text))
                {
                    InsertText(data.GetData(DataFormats.Text).ToString());
                }
            }
            catch(System.Exception ex)
            {
                Debugging.Log.Error(ex, "Unable paste text from clipboard. Probably your main function doesn't have [STAThreadAttribute]");
            }
        }

        private string CleanupText(string text)
        {
            if (text.IndexOfAny(CHARS_TO_IGNORE) >= 0)
            {
                // Strings are only rebuilt when at least one ignored character was found.
                text = text.Replace("\n", "").Replace("\r", "").Replace("\t", "");
            }

            return text;
        }

        public void InsertText(string text)
        {
            if (null == text) throw new ArgumentNullException("text");

            text = CleanupText(text);

            int textLength = text.Length;
            // The cursor advances by the cleaned length, then MoveCursor clamps it. For example,
            // with a limit of 10, 8 characters and the cursor at 8, pasting 5 truncates the text
            // to 10 and the cursor goes to 13, clamped to 10.
            Text = Text.Substring(0, _cursorPosition) + text + Text.Substring(_cursorPosition);
            MoveCursor(textLength);
        }

        public void InsertChar(char charCode)
        {
            if (charCode >= 32)
            {
                Text = Text.Substring(0, CursorPosition) + charCode + Text.Substring(CursorPosition);
                MoveCursor(1);
            }
        }

        public void DoBackspace()
        {
            if (_cursorPosition > 0)
            {
                // The position is copied first because assigning Text re-clamps _cursorPosition.
                int cursorPosition = _cursorPosition;
                Text = Text.Substring(0, _cursorPosition - 1) + Text.Substring(_cursorPosition);
                MoveCursorTo(cursorPosition - 1);
            }
        }

        public void DoDelete()
        {
            if (_cursorPosition < Text.Length)
            {
                // Delete removes the character after the cursor, so the cursor stays where it is.
                Text = Text.Substring(0, _cursorPosition) + Text.Substring(_cursorPosition + 1);
            }
        }

        public void MoveCursor(int caretOffset)
        {
            MoveCursorTo(_cursorPosition + caretOffset);
        }

        public void MoveCursorTo(int caretPosition)
        {
            // The position is clamped to 0 through Text.Length. For example, -1 becomes 0, and 50
            // on a 10-character text becomes 10.
            _cursorPosition = Math.Max(Math.Min(caretPosition, Text.Length), 0); 
            _inputTime = 0;
        }

        protected internal override void ProcessMouseDown(MouseEventInfo eventInfo)
        {
            if (eventInfo.Button == MouseButton.Left)
            {
                SetCursorClosestToPoint(eventInfo.Location);
            }

            base.ProcessMouseDown(eventInfo);
        }

        private void SetCursorClosestToPoint(Vector2 point)
        {
            Rect textRegion = GetTextRegion();
            string text = Text;
            SpriteFont font = Style.Get<SpriteFont>(Styles.TextFont);
            Vector2 drawingPoint = GetTextDrawingPoint(ref textRegion, font);

            // The last pass, at i == text.Length, offers the caret position after the last character.
            int nearestCaretPosition = -1;
            float nearestDistance = float.MaxValue;

            // The same first index as DrawEditableText is used, so hit-testing matches the
            // scrolled text on screen.
            int firstCharIndex = IsFocused ? FindFirstCharIndex(font, textRegion.Width) : 0; // don't apply complicated logic is not focused.

            for (int i = firstCharIndex; i <= text.Length; i++)
            {
                // Only the horizontal distance to each caret boundary counts. The vertical
                // position of the click is ignored.
                float distance = Math.Abs(point.X - drawingPoint.X);

                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    // The strict comparison keeps the earlier position on a tie. The first pass
                    // always sets a position, because any real distance is below float.MaxValue.
                    nearestCaretPosition = i;
                }

                // The search stops once a boundary passes the right edge of the text region, so
                // characters hidden past it are never chosen.
                if (drawingPoint.X > textRegion.Right || i == text.Length)
                {
                    break;
                }

                drawingPoint.X += GetCharWidth(font, text[i]);
            }

            MoveCursorTo(nearestCaretPosition);
        }

        public override void Update(float timeDelta)
        {
            if (IsFocused)
            {
                // The timer wraps over a full period of twice the blink time. Draw shows the caret
                // in the first half: with 0.6 it is visible from 0 to 0.6 and hidden from 0.6 to
                // 1.2.
                _inputTime = (_inputTime + timeDelta) % (_cursorBlinkTime * 2);
            }
        }

        protected override void Draw(Canvas2D canvas)
        {
            DrawBackground(canvas, ElementBounds);
            DrawEditableText(canvas);
        }

        private void DrawEditableText(Canvas2D canvas)
        {
            Rect textRegion = GetTextRegion();
            string text = Text;
            SpriteFont font = Style.Get<SpriteFont>(Styles.TextFont);
            Vector2 drawingPoint = GetTextDrawingPoint(ref textRegion, font);
            Vector2 caretPoint = Vector2.Zero;

            int firstCharIndex = IsFocused ? FindFirstCharIndex(font, textRegion.Width) : 0; // don't apply complicated logic is not focused.
            
            for (int i = firstCharIndex; i < text.Length; i++)
            {
                // The caret takes the left edge of the character at the cursor position.
                if (i == _cursorPosition)
                {
                    caretPoint = drawingPoint;
                }

                char charCode = text[i];
                // Unknown characters use the missing-character glyph. If that is absent too, the
                // character is skipped and adds no width, matching GetCharWidth returning 0.
                SpriteCharInfo charInfo = font[charCode] ?? font[Canvas2D.MissingCharCode];

                if (null != charInfo)
                {
                    float newPointX = drawingPoint.X + GetCharWidth(font, text[i]);

                    // A glyph whose right edge would reach the region's right side is not drawn,
                    // but the pen still advances past it.
                    if (newPointX < textRegion.Right) // Just skip rendering, if it's outside of region.
                    {
                        canvas.DrawSprite(drawingPoint, charInfo.Glyph, ColorU.Black);
                    }

                    drawingPoint.X = newPointX;
                }
            }

            // A cursor at or past the end sits after the last processed character.
            if (_cursorPosition >= text.Length)
            {
                caretPoint = drawingPoint;
            }

            if (IsFocused && _inputTime < _cursorBlinkTime && caretPoint.X < textRegion.Right)
            {
                // The caret is a 2-unit-wide bar centered on the caret X and one line tall.
                canvas.DrawFilledRect(caretPoint.X - 1, caretPoint.Y, 2, font.LineHeight, ColorU.Black);
            }
        }

        /// <summary>
        /// This picks the first visible character so the caret stays in view. It reserves up to a
        /// third of the width for characters after the cursor, then walks backward from the cursor
        /// to fill the rest. For example, with width 90, 10-wide characters and the cursor at 20 of
        /// 30 characters: the forward pass takes 30, so maxWidth is 90 - 31 = 59; the backward pass
        /// fits indices 19 down to 15 and returns 15.
        /// </summary>
        private int FindFirstCharIndex(SpriteFont font, float availableWidth)
        {
            if (CursorPosition == 0)
            {
                return 0;
            }

            string text = Text;

            float maxOffset = availableWidth / 3;
            float addedWidth = 0;
            int index;
            float testWidth;

            if (CursorPosition < text.Length)
            {
                for (index = CursorPosition; index < text.Length; index++)
                {
                    testWidth = addedWidth + GetCharWidth(font, text[index]);

                    if (testWidth > maxOffset)
                    {
                        break;
                    }

                    addedWidth = testWidth;
                }
            }

            // The forward width plus 1 is subtracted, leaving that much less room for text before
            // the cursor.
            float maxWidth = availableWidth - (addedWidth + 1.0f);

            addedWidth = 0;

            for (index = CursorPosition - 1; index >= 0; index--)
            {
                testWidth = addedWidth + GetCharWidth(font, text[index]);

                if (testWidth > maxWidth)
                {
                    return index + 1;
                }

                addedWidth = testWidth;
            }

            return 0;
        }

        private float GetCharWidth(SpriteFont font, char charCode)
        {
            SpriteCharInfo charInfo = font[charCode] ?? font[Canvas2D.MissingCharCode];

            if (null != charInfo)
            {
                return charInfo.Size.X;
            }

            return 0;
        }

        private Vector2 GetTextDrawingPoint(ref Rect textRegion, SpriteFont font)
        {
            Vector2 result = textRegion.LeftTop;
            TextLayout layout = Style.Get<TextLayout>(Styles.TextLayout);

            if (textRegion.Height > font.LineHeight)
            {
                if ((layout & TextLayout.RequireVerticalAlignment) == TextLayout.RequireVerticalAlignment)
                {
                    result.Y += (float)Math.Floor((textRegion.Height - font.LineHeight) * ((layout & TextLayout.VerticalMiddleAlign) == TextLayout.VerticalMiddleAlign ? 0.5f : 1.0f));
                }
            }
            
            return result;
        }

        private Rect GetTextRegion()
        {
            // The text region is the element bounds minus TextPadding and is shared by drawing and
            // hit-testing.
            return ElementBounds.Deflate(Style.Get<Rect>(Styles.TextPadding));
        }
    }
}
