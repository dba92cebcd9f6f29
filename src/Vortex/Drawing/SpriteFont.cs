using System;
using System.Collections.Generic;
using System.IO;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Represents sprite font used in Vortex SDK - font that is cut from texture and stored as
	/// sprites.
	/// </summary>
	public class SpriteFont : Resource
	{
		/// <summary>
		/// Standard 'Tahoma' font used in most UI components.
		/// </summary>
		private static SpriteFont _defaultFont;

		/// <summary>
		/// Font used for in-game console.
		/// </summary>
		private static SpriteFont _consoleFont;

		/// <summary>
		/// Font used for secondary text (i.e. info text, logo/version and so on)
		/// </summary>
		private static SpriteFont _smallConsoleFont;

		/// <summary>
		/// Suffix of the font description file name.
		/// </summary>
		public static readonly string DESC_FILE_SUFFIX = ".fnt";

		/// <summary>
		/// Suffix of the value from font description file (*.fnt) that contains a name of bitmap file.
		/// </summary>
		public static readonly string TEXTURE_FILE_SUFFIX = "_0.png";

		/// <summary>
		/// Current line height.
		/// </summary>
		private float _lineHeight;

		/// <summary>
		/// Bitmap font texture that contains glyphs.
		/// </summary>
		private Texture _glyphTexture;

		/// <summary>
		/// Set of characters that contains sprites for corresponding character code (sprite indices).
		/// </summary>
		private SpriteCharInfo[] _chars;

		public float LineHeight
		{
			get { return _lineHeight; }
		}

		/// <summary>
		/// Gets the character info for particular character code.
		/// </summary>
		/// <param name="charCode">The character code in UTF-16 encoding.</param>
		/// <returns>Instance of char info that has corresponding UTF-16 code.</returns>
		public SpriteCharInfo this[char charCode]
		{
			get
			{
				int code = charCode;
				// Codes above the highest glyph id return null, and so do unused slots inside the
				// range, so callers have to handle missing glyphs.
				return code < _chars.Length ? _chars[code] : null;
			}
		}

		/// <summary>
		/// Gets the default font, commonly used in most UI components.
		/// </summary>
		public static SpriteFont Default
		{
			get { return _defaultFont; }
		}

		/// <summary>
		/// Gets the sprite font that is commonly used in game console text output.
		/// </summary>
		public static SpriteFont Console
		{
			get { return _consoleFont; }
		}

		/// <summary>
		/// Gets the smallest sprite font that is used for secondary text output in the game
		/// (i.e. such as 'LOST' and version/company string).
		/// </summary>
		public static SpriteFont SmallConsole
		{
			get { return _smallConsoleFont; }
		}

		/// <summary>
		/// Creates bitmap font by its texture file name.
		/// </summary>
		/// <param name="fontNameBase">Name of font split.</param>
		public SpriteFont(string fontNameBase)
			: this(fontNameBase + DESC_FILE_SUFFIX, fontNameBase + TEXTURE_FILE_SUFFIX)
		{
		}

		/// <summary>
		/// Creates bitmap font by font texture and description file names.
		/// </summary>
		/// <param name="fontDescFileName">Font description file name.</param>
		/// <param name="fontTextureFileName">Font texture file name.</param>
		public SpriteFont(string fontDescFileName, string fontTextureFileName)
		{
			if (string.IsNullOrEmpty(fontTextureFileName)) throw new ArgumentException("Texture file name should be valid file path name", "fontTextureFileName");

			// Load sprite
			_glyphTexture = new Texture(fontTextureFileName, PixelFormat.DefaultAlpha);

			LoadFontDescription(fontDescFileName, _glyphTexture.ToSprite());
		}

		public SpriteFont(string fontDescFileName, Sprite glyphsSprite)
		{
			LoadFontDescription(fontDescFileName, glyphsSprite);
		}

		private void LoadFontDescription(string fontDescFileName, Sprite sprite)
		{
			if (string.IsNullOrEmpty(fontDescFileName)) throw new ArgumentException("Font description file name should be valid file path name", "fontDescFileName");

			// Open description file

			int maxCode = 0;
			List<SpriteCharInfo> charList = new List<SpriteCharInfo>();

			string fontDescString = new IO.ResourceFileInfo(fontDescFileName).GetContentAsText();
			using (StringReader descReader = new StringReader(fontDescString))
			{
				// Parse and load information about chars
				FontDescReader reader = new FontDescReader(descReader);
				// The description layout is fixed by line position: two info lines, with
				// lineHeight on the second, then the texture line, then the line with the
				// character count. Any reordering breaks parsing.
				reader.ReadLine(); reader.ReadLine(); // info
				_lineHeight = reader.GetIntValue("lineHeight");
				reader.ReadLine(); // texture name
				reader.ReadLine(); // sprite count
				int charCount = reader.GetIntValue("chars count");

				for (int i = 0; i < charCount; i++)
				{
					reader.ReadLine();
					int id = reader.GetIntValue("char id");
					int x = reader.GetIntValue("x");
					int y = reader.GetIntValue("y");
					int width = reader.GetIntValue("width");
					int height = reader.GetIntValue("height");
					int xoffset = reader.GetIntValue("xoffset");
					int yoffset = reader.GetIntValue("yoffset");
					int xadvance = reader.GetIntValue("xadvance");

					if (id > maxCode)
					{
						maxCode = id;
					}

					// Moving the origin to the negated offsets keeps the glyph's bearing relative
					// to the pen position.
					Sprite glyph = sprite.Cut(x, y, width, height).MoveOriginTo(-xoffset, -yoffset);
					// The advance is xadvance wide and one line high, and every glyph shares the
					// same height.
					charList.Add(new SpriteCharInfo((char)id, glyph, new Vector2(xadvance, _lineHeight)));
				}

				// The check has to pass before allocation, because the array is indexed directly
				// by char code and sized maxCode + 1.
				if (maxCode >= 0xFFFF)
				{
					throw new OverflowException(string.Format("Maximal characted id = {0} is out of Unicode 16 address space", maxCode));
				}
				// Build sprite font object
				_chars = new SpriteCharInfo[maxCode + 1];
				foreach (SpriteCharInfo ci in charList)
				{
					// When ids repeat, the last entry for a code wins.
					_chars[ci.Code] = ci;
				}
			}
		}

		internal static void LoadGlobals()
		{
			const string assemblyNamespace = "Vortex.Drawing.Files";
			// Every name gets both suffixes, so each font needs a ".fnt" and a "_0.png" resource
			// under this namespace.
			_defaultFont = new SpriteFont(assemblyNamespace + ".tahoma");
			_consoleFont = new SpriteFont(assemblyNamespace + ".consolas");
			_smallConsoleFont = new SpriteFont(assemblyNamespace + ".sconsolas");
		}

		#region FontDescReader class

		private class FontDescReader
		{
			private StringReader _reader;
			private string _line;

			public FontDescReader(StringReader reader)
			{
				_reader = reader;
			}

			public void ReadLine()
			{
				_line = _reader.ReadLine();
			}

			public int GetIntValue(string keyName)
			{
				string valueString = GetStringValue(keyName);
				// A missing key gives "", and int.Parse then throws FormatException.
				return int.Parse(valueString);
			}

			public string GetStringValue(string keyName)
			{
				// Idents
				int ei = _line.IndexOf(keyName + "=");
				if (0 <= ei)
				{
					string hs = _line.Substring(ei + keyName.Length + 1);
					// A value ends at the next space, so values that contain spaces are truncated.
					int es = hs.IndexOf(" ");
					if (0 <= es)
					{
						return hs.Substring(0, es);
					}
					else return hs;
				}
				return "";
			}
		}

		#endregion
	}
}
