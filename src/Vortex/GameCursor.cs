using System;
using System.Windows.Forms;
using Vortex.Drawing;
using Vortex.IO;

namespace Vortex
{
    /// <summary>
    /// Represents the mouse pointer.
    /// </summary>
    public class GameCursor
    {
        /// <summary>
        /// Shared instances, created on first access to Blank or Default.
        /// </summary>
        static GameCursor _blankCursor;
        static GameCursor _defaultCursor;

        ISpriteSource _cursorSprite;
        Cursor _systemCursor;

        /// <summary>
        /// Initializes a new instance of a <see cref="GameCursor"/> class,
        /// binding it to a platform mouse cursor.
        /// </summary>
        /// <param name="systemCursor">Platform-dependent mouse cursor to assign.</param>
        public GameCursor(Cursor systemCursor)
        {
            if (null == systemCursor)
                throw new ArgumentNullException("systemCursor");
            _systemCursor = systemCursor;
            // With no sprite, CursorSprite returns null. Only this constructor produces that
            // state.
            _cursorSprite = null;
        }
        /// <summary>
        /// Initializes a new instance of a <see cref="GameCursor"/> class,
        /// binding it to a specified sprite.
        /// </summary>
        /// <remarks>System.Windows.Forms.Cursors.Default will be used for platform-dependent cursor.</remarks>
        /// <param name="cursorSprite">
        /// Custom cursor sprite to use instead of the standart pointer.
        /// </param>
        public GameCursor(ISpriteSource cursorSprite)
            :this(System.Windows.Forms.Cursors.Default, cursorSprite)
        { }

        /// <summary>
        /// Initializes a new instance of a <see cref="GameCursor"/> class,
        /// binding a system-dependent cursor with a specified sprite.
        /// </summary>
        /// <param name="systemCursor">A platform-dependent mouse cursor.</param>
        /// <param name="cursorSprite">
        /// Custom cursor sprite to use instead of the standart pointer.
        /// </param>
        public GameCursor(Cursor systemCursor, ISpriteSource cursorSprite)
        {
            if (null == systemCursor)
                throw new ArgumentNullException("systemCursor");

            // Constructors that take a sprite reject null, so their cursors always have a sprite.
            if (null == cursorSprite)
                throw new ArgumentNullException("cursorSprite");

            _cursorSprite = cursorSprite;
            _systemCursor = systemCursor;
        }

        /// <summary>
        /// Returns the in-window sprite of this cursor.
        /// </summary>
        public ISpriteSource CursorSprite { get { return _cursorSprite; } }

        /// <summary>
        /// Returns the platform-dependent mouse cursor.
        /// </summary>
        public Cursor SystemCursor { get { return _systemCursor; } }

        /// <summary>
        /// Blank transparent static mouse pointer.
        /// </summary>
        public static GameCursor Blank
        {
            get
            {
                if (null == _blankCursor)
                {
                    ResourceFileInfo info = new ResourceFileInfo("Vortex.blank.cur");
                    // The Cursor is built while the stream is open. The stream is then disposed,
                    // and the cursor is cached for later calls.
                    using (var stream = info.OpenStream())
                    {
                        Cursor cursor = new Cursor(stream);
                        _blankCursor = new GameCursor(cursor);
                    }
                }
                return _blankCursor;
            }
        }
        /// <summary>
        /// Default platform-dependent mouse pointer.
        /// </summary>
        public static GameCursor Default
        {
            get
            {
                if (null == _defaultCursor)
                {
                    // Wraps the platform default pointer with no sprite.
                    _defaultCursor = new GameCursor(System.Windows.Forms.Cursors.Default);
                }
                return _defaultCursor;
            }
        }

    }

}
