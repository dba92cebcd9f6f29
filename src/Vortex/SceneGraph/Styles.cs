/*
 * Registers a fixed set of named style properties with CSS.StyleSheet and keeps the returned keys
 * in static properties so other code can look up styles without repeating the property names. Each
 * key pairs a hyphenated property name with a typed default. The keys are only set once Configure
 * has run, so it must be called before any of them are read.
 */
namespace Vortex.SceneGraph
{
    using Vortex.Drawing;

    /// <summary>
    /// The public setters are private, so the keys can only be assigned by Configure inside this
    /// class.
    /// </summary>
    public static class Styles
    {
        /// <summary>
        /// Each key below is populated by the matching RegisterProperty call in Configure, and
        /// keeps whatever value it had before that call until Configure runs.
        /// </summary>
        public static CSS.StyleKey Background { get; private set; }

        public static CSS.StyleKey BackgroundFrameSize { get; private set; }

        public static CSS.StyleKey BackgroundColor { get; private set; }

        public static CSS.StyleKey BackgroundOpacity { get; private set; }

        public static CSS.StyleKey BackgroundBlending { get; private set; }

        public static CSS.StyleKey BackgroundPadding { get; private set; }

        public static CSS.StyleKey BackgroundOffset { get; private set; }

        public static CSS.StyleKey TextFont { get; private set; }

        public static CSS.StyleKey TextColor { get; private set; }

        public static CSS.StyleKey TextOpacity { get; private set; }

        public static CSS.StyleKey TextBlending { get; private set; }

        public static CSS.StyleKey TextLayout { get; private set; }

        public static CSS.StyleKey TextPadding { get; private set; }

        public static CSS.StyleKey TextOffset { get; private set; }

        public static CSS.StyleKey Foreground { get; private set; }

        public static CSS.StyleKey ForegroundFrameSize { get; private set; }

        public static CSS.StyleKey ForegroundColor { get; private set; }

        public static CSS.StyleKey ForegroundOpacity { get; private set; }

        public static CSS.StyleKey ForegroundBlending { get; private set; }

        public static CSS.StyleKey ForegroundPadding { get; private set; }

        public static CSS.StyleKey ForegroundOffset { get; private set; }

        /// <summary>
        /// Unlike the background, text and foreground groups, this key stands alone and has no
        /// color, opacity, blending, padding or offset companions.
        /// </summary>
        public static CSS.StyleKey Cursor { get; private set; }

        /// <summary>
        /// Each call passes a property name and a default value, and stores the key returned by
        /// RegisterProperty. Calling this again registers the same names again; how the style sheet
        /// handles duplicate names is decided by RegisterProperty.
        /// </summary>
        internal static void Configure()
        {
            // Background and foreground default to no sprite, the Blank color, opacity 1, Normal
            // blending, an empty padding rect and a zero offset. The null sprite is cast so the
            // generic default type is Sprite.
            Styles.Background = CSS.StyleSheet.RegisterProperty(
                "background",
                (Sprite)null);
            Styles.BackgroundFrameSize = CSS.StyleSheet.RegisterProperty(
                "background-frame-size",
                Vector2.Zero);
            Styles.BackgroundColor = CSS.StyleSheet.RegisterProperty(
                "background-color",
                ColorU.Blank);
            Styles.BackgroundOpacity = CSS.StyleSheet.RegisterProperty(
                "background-opacity",
                1f);
            Styles.BackgroundBlending = CSS.StyleSheet.RegisterProperty(
                "background-blending",
                Blending.Normal);
            Styles.BackgroundPadding = CSS.StyleSheet.RegisterProperty(
                "background-padding",
                Rect.Empty);
            Styles.BackgroundOffset = CSS.StyleSheet.RegisterProperty(
                "background-offset",
                Vector2.Zero);

            // Text differs from the background group by defaulting to White rather than Blank. It
            // also uses a font in place of a sprite and frame size.
            Styles.TextFont = CSS.StyleSheet.RegisterProperty(
                "text-font",
                SpriteFont.Default);
            Styles.TextColor = CSS.StyleSheet.RegisterProperty(
                "text-color",
                ColorU.White);
            Styles.TextOpacity = CSS.StyleSheet.RegisterProperty(
                "text-opacity",
                1f);
            Styles.TextBlending = CSS.StyleSheet.RegisterProperty(
                "text-blending",
                Blending.Normal);
            // The default combines all four of the Left, Right, Top and Bottom flags into one
            // value.
            Styles.TextLayout = CSS.StyleSheet.RegisterProperty(
                "text-layout",
                Vortex.Drawing.TextLayout.Left | Vortex.Drawing.TextLayout.Right | Vortex.Drawing.TextLayout.Top | Vortex.Drawing.TextLayout.Bottom);
            Styles.TextPadding = CSS.StyleSheet.RegisterProperty(
                "text-padding",
                Rect.Empty);
            Styles.TextOffset = CSS.StyleSheet.RegisterProperty(
                "text-offset",
                Vector2.Zero);

            // Foreground padding is registered before foreground color. This differs from the
            // order in which the properties are declared, but each key is still assigned from its
            // own call.
            Styles.Foreground = CSS.StyleSheet.RegisterProperty(
                "foreground",
                (Sprite)null);
            Styles.ForegroundFrameSize = CSS.StyleSheet.RegisterProperty(
                "foreground-frame-size",
                Vector2.Zero);
            Styles.ForegroundPadding = CSS.StyleSheet.RegisterProperty(
                "foreground-padding",
                Rect.Empty);
            Styles.ForegroundColor = CSS.StyleSheet.RegisterProperty(
                "foreground-color",
                ColorU.Blank);
            Styles.ForegroundOpacity = CSS.StyleSheet.RegisterProperty(
                "foreground-opacity",
                1f);
            Styles.ForegroundBlending = CSS.StyleSheet.RegisterProperty(
                "foreground-blending",
                Blending.Normal);
            Styles.ForegroundOffset = CSS.StyleSheet.RegisterProperty(
                "foreground-offset",
                Vector2.Zero);

            // The cursor key defaults to GameCursor.Default.
            Styles.Cursor = CSS.StyleSheet.RegisterProperty(
                "cursor",
                GameCursor.Default);
        }
    }
}
