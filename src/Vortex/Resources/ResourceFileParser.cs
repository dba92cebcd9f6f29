/*
 * Reads a resource description from XML and turns its elements into textures, sprites, sprite
 * lists, grids, fonts and cursors stored in the ResourceCollection. Parse loads the file,
 * validates it against a schema embedded in the assembly and throws if any error was counted. It
 * then applies section BaseDir settings and parses the element kinds in a fixed order. Lists,
 * grids, fonts and cursors fetch sprites by id, so atlases and textures must be registered first.
 * Section directories stay on the instance across Parse calls, while the base directory is
 * replaced on each call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using Vortex.Drawing;
using Vortex.Debugging;
using Vortex.Drawing.Utils;
using Vortex.IO;
using Vortex.Interop.Direct3D;

namespace Vortex.Resources
{
	/*
	 * Parses XML resource files 
	 * Uses schema-validator to check resource consistency
	 */	
	internal class ResourceFileParser
	{
		#region Fields
		/*
		 * Suported sections (directories) for resource files
		 */
		private Dictionary<ResourceSection, string> _sectionDirectories;

		/// <summary>
		/// Receives every created resource, and is also queried by id when a later element refers
		/// to an earlier one.
		/// </summary>
		private ResourceCollection _resourceCollection;
		
		/*
		 * Different files can require different paths
		 * Path of resoruce file is used as defualt
		 */
		private string _baseDirectory;

		/// <summary>
		/// Validation errors of the file being parsed; every Parse counts from zero.
		/// </summary>
		private int _errorCount;

		/// <summary>
		/// Static, so the schema is read once and then shared by every parser instance.
		/// </summary>
		private static XmlSchema _validationSchema;
		#endregion

		/*
		 * Resource file parser requires resource collection for operation
		 */
		public ResourceFileParser( ResourceCollection resourceCollection )
		{
			_sectionDirectories = new Dictionary<ResourceSection, string>();
			_resourceCollection = resourceCollection;
		}

		#region Schema Validation
		private static XmlSchema GetValidationSchema()
		{
			if ( null == _validationSchema )
			{
				// .xsd is embedded into this assembly
				using ( var schemaStream = new ResourceFileInfo( "Vortex.Resources.resources.xsd" ).OpenStream() )
				{
					// Any problem reading the schema throws a ResourceException instead of being
					// counted.
					_validationSchema = XmlSchema.Read( schemaStream, delegate
					{ throw new ResourceException( "Resource file validation schema is broken!" ); } );
				}
				Log.Trace( "Vortex resource file XSD schema loaded successfully" );
			}

			return _validationSchema;
		}
		/// <summary>
		/// Logs and counts each error instead of throwing, so one validation pass reports every
		/// error before Parse decides to fail.
		/// </summary>
		private void ResourceFileValidationCallback( object sender, ValidationEventArgs args )
		{
			Log.Error( "{0} @ Line {1}, Position {2}",
			           args.Message,
			           args.Exception.LineNumber,
			           args.Exception.LinePosition );

			++_errorCount;
		}
		#endregion

		#region Parsing Methods
		/* 
		 * Loads resource definition from a given file.
		 * baseDirectory is used as basePath for all resource files (until default section basePath is redefined)
		 */
		public void Parse( string baseDirectory, string fileName )
		{
			// Set default base directory
			_baseDirectory = baseDirectory;
			_errorCount = 0;
			
			using ( Log.TraceUp( "Loading resources from description [{0}]", fileName ) )
			{
				XmlDocument resourceXmlDocument = new XmlDocument();
				// With no resolver, nothing outside the file (such as an external DTD) is fetched
				// while loading.
				resourceXmlDocument.XmlResolver = null;

				using ( var resourceFileStream = new ResourceFileInfo( fileName ).OpenStream() )
				{
					resourceXmlDocument.Load( resourceFileStream );
				}

				// Validate xml
				resourceXmlDocument.Schemas.Add( GetValidationSchema() );
				// Schema problems arrive through the callback, which raises _errorCount.
				resourceXmlDocument.Validate( ResourceFileValidationCallback );
				
				if ( _errorCount > 0 )
				{
					throw new ResourceFileParseException( "Resource file validation has been failed. {0} error(s) found", _errorCount );
				}

				// These lists match elements with the given tag at any depth in the document, not
				// only direct children of the root.
				XmlNodeList atlases = resourceXmlDocument.GetElementsByTagName( "Atlas" );

				XmlNodeList textures = resourceXmlDocument.GetElementsByTagName( "Texture" );

				XmlNodeList lists = resourceXmlDocument.GetElementsByTagName( "List" );

				XmlNodeList grids = resourceXmlDocument.GetElementsByTagName( "Grid" );

				XmlNodeList fonts = resourceXmlDocument.GetElementsByTagName( "Font" );

				XmlNodeList cursors = resourceXmlDocument.GetElementsByTagName( "Cursor" );
				
				// Runs before any element is parsed, so every path made below already sees the
				// section directories.
				ProcessResourceSection( resourceXmlDocument, ResourceSection.Sprites );
				ProcessResourceSection( resourceXmlDocument, ResourceSection.Fonts );
				ProcessResourceSection( resourceXmlDocument, ResourceSection.Cursors );
				
				// Fixed order: atlases, textures, lists, grids, fonts, cursors. Later kinds look
				// up sprites registered by earlier kinds.
				ParseAtlases( atlases );
				ParseTextures( textures );
				ParseLists( lists );
				ParseGrids( grids );
				ParseFonts( fonts );
				ParseCursors( cursors );
			}
		}
		
		/*
		 * Parses and updates section base directories
		 */
		private void ProcessResourceSection( XmlDocument document, ResourceSection section )
		{
			// Find base directory tag for section
			XmlNode sectionBaseDirectoryNode = document.SelectSingleNode( "Resources/" + section );
			
			// If section baseDir is specified
			if ( null != sectionBaseDirectoryNode )
			{
				// A section element without a BaseDir attribute leaves any earlier directory for
				// that section in place.
				string sectionPath = GetAttrValue( sectionBaseDirectoryNode, "BaseDir" ); 

				if ( null != sectionPath )
				{
					// Specified directory settings
					SetBasePathForSection( section, sectionPath );
				}
			}
		}

		/*
		 * Makes up correct resource path from resource file directory and file name
		 * fileName can be in two forms:
		 * 1. Context-dependent rooted path: {Something}:\Path
		 * 2. Context-dependent NON-rooted path: Path
		 * If there is no directory base for specified context it
		 * will behavior like standard rooted path.
		 * "SectionName:" in fileName path can serve for explicit context 'load'
		 */
		private string MakeResourcePath( ResourceSection directoryBase,
		                                 string fileName )
		{
			// Three cases. A context-rooted name is escaped, and a fully rooted name is returned
			// as it is. Any other name is joined to the section's directory, or to the parse base
			// when the section has none. For example, with base C:\Data and no Sprites directory,
			// hero.png becomes C:\Data\hero.png.
			if ( PathUtils.IsPathContextRooted( fileName ) )
			{
				return PathUtils.EscapeContextRootedPath( fileName );
			}
			else if ( PathUtils.IsPathRooted( fileName ) )
			{
				// Totaly rooted path, do nothing
				return fileName;
			}
			else
			{
				string basePath;
				
				// Context-dependent path
				if ( !_sectionDirectories.TryGetValue( directoryBase, out basePath ) )
				{
					// No specified directory for section, using default
					basePath = _baseDirectory;
				}

				// Joined with a backslash by plain concatenation, without normalizing the path.
				return basePath + @"\" + fileName;
			}
		}

		/* 
		 * Sets base directory for a given directory base
		 * If directoryPath is a NON-rooted path it will be based on current
		 * base directory for resource file. (_baseDirectory variable) 
		 */
		private void SetBasePathForSection( ResourceSection section, string directoryPath )
		{
			// Correct path
			if ( PathUtils.IsPathContextRooted( directoryPath ) )
			{
				// A relative directory is resolved against the base of the Parse call in progress.
				// For example, fonts under base C:\Data becomes C:\Data\fonts.
				directoryPath = PathUtils.EscapeContextRootedPath( directoryPath );
			}
			else if ( !PathUtils.IsPathRooted( directoryPath ) )
			{
				// Context-dependend path
				directoryPath = _baseDirectory + @"\" + directoryPath;
			}
			
			// A later Parse on the same instance may set the same section again, and the newer
			// directory replaces the older one.
			_sectionDirectories[ section ] = directoryPath;
		}
		
		/// <summary>
		/// For each atlas, its images are packed into one texture, and the whole texture is
		/// registered under the atlas Id if there is one. Each image and its regions are then
		/// registered as sprites cut from that texture.
		/// </summary>
		private void ParseAtlases( XmlNodeList atlases )
		{
			foreach ( XmlNode atlas in atlases )
			{
				XmlNodeList imageList = atlas.SelectNodes( "Image" );

				string atlasId = GetAttrValue( atlas, "Id" );

				string textureFilter = GetAttrValue( atlas, "Filter" );

				// The Format attribute defaults to DefaultAlpha and is matched ignoring case. An
				// unknown name makes Enum.Parse throw.
				PixelFormat atlasPixelFormat = ( PixelFormat ) Enum.Parse( typeof ( PixelFormat ),
				                                                           GetAttrValue( atlas, "Format", PixelFormat.DefaultAlpha.ToString() ),
				                                                           true );

				// Only the value "true", in any letter case, turns the border on. Any other value,
				// or no attribute, leaves it off.
				bool atlasBorder = "true".Equals( GetAttrValue( atlas, "Border", "false" ),
				                                  StringComparison.InvariantCultureIgnoreCase );

				var bitmapAtlas = new BitmapAtlas();

				ProcessImages( bitmapAtlas, imageList );

				Texture atlasTexture = bitmapAtlas.ToTexture( atlasPixelFormat,
				                                              atlasBorder ? new System.Drawing.Size( 1, 1 ) : System.Drawing.Size.Empty );
				// Registered as disposable before its options or sprites are used.
				_resourceCollection.AddDisposable( atlasTexture );

				if ( null != textureFilter )
				{
					atlasTexture.Options.Filter = ( TextureFilter ) Enum.Parse( typeof ( TextureFilter ), textureFilter, true );
				}

				Sprite atlasEntireSprite = atlasTexture.ToSprite();
				
				if ( null != atlasId )
				{
					_resourceCollection.Add( atlasId, atlasEntireSprite );
				}

				ProcessImageRegions( atlasTexture, imageList );
			}
		}
		private void ProcessImageRegions( Texture texture, XmlNodeList imageList )
		{
			foreach ( XmlNode image in imageList )
			{
				string imageId = GetAttrValue( image, "Id" );

				// Looked up with the same key ProcessImages used when adding the image, so an
				// image without an Id still provides its regions, though the image itself is not
				// registered.
				Sprite imageAtlasSprite = texture.Sprites[ GetImageIdForAtlas( image ) ];

				if ( null != imageId )
				{
					// Only the registered copy gets any origin change; regions are cut from the
					// unchanged atlas sprite.
					_resourceCollection.Add( imageId, CheckChangeOrigin( imageAtlasSprite, image ) );
				}

				ProcessRegions( imageAtlasSprite, image.SelectNodes( "Region" ) );
			}
		}
		private void ProcessImages( BitmapAtlas atlas, XmlNodeList xmlNodeList )
		{
			foreach ( XmlNode image in xmlNodeList )
			{
				string id = GetImageIdForAtlas( image );

				string file = GetAttrValue( image, "File" );

				atlas.AddImage( id, MakeResourcePath( ResourceSection.Sprites, file ) );
			}
		}
		/// <summary>
		/// Falls back to the raw File attribute, not the resolved path, so two images without an Id
		/// in the same atlas must name different files.
		/// </summary>
		private string GetImageIdForAtlas( XmlNode imageNode )
		{
			// Use file if Id is not specified
			return GetAttrValue( imageNode, "Id" ) ?? GetAttrValue( imageNode, "File" );
		}
		private void ParseTextures( XmlNodeList textures )
		{
			foreach ( XmlNode textureNode in textures )
			{
				string id = GetAttrValue( textureNode, "Id" );

				string file = MakeResourcePath( ResourceSection.Sprites, GetAttrValue( textureNode, "File" ) );

				Texture texture;

				string format = GetAttrValue( textureNode, "Format" );
				
				// When Format is absent, or names Unknown, the constructor that takes only a file
				// is used.
				PixelFormat textureFormat = PixelFormat.Unknown;
				if ( null != format )
				{
					textureFormat = ( PixelFormat ) Enum.Parse( typeof ( PixelFormat ), format, true );
				}
				
				texture = PixelFormat.Unknown == textureFormat ?
					new Texture( file ) : 
					new Texture( file, textureFormat );
				

				// Registered as disposable before filter, sprite or regions are created from it.
				_resourceCollection.AddDisposable( texture );

				// Parse texture options
				string textureFilter = GetAttrValue( textureNode, "Filter" );

				if ( null != textureFilter )
				{
					texture.Options.Filter = ( TextureFilter ) Enum.Parse( typeof ( TextureFilter ), textureFilter, true );
				}

				Sprite sprite = texture.ToSprite();
				
				if ( null != id )
				{
					_resourceCollection.Add( id, CheckChangeOrigin( sprite, textureNode ) );
				}

				// Regions are cut from the sprite before any origin change, not from the copy
				// registered under Id.
				ProcessRegions( sprite, textureNode.SelectNodes( "Region" ) );
			}
		}
		private void ProcessRegions( Sprite containerSprite, XmlNodeList xmlNodeList )
		{
			foreach ( XmlNode region in xmlNodeList )
			{
				string regionId = GetAttrValue( region, "Id" );

				int rgnX = int.Parse( GetAttrValue( region, "X" ) );
				int rgnY = int.Parse( GetAttrValue( region, "Y" ) );
				int rgnWidth = int.Parse( GetAttrValue( region, "Width" ) );
				int rgnHeight = int.Parse( GetAttrValue( region, "Height" ) );

				// Rect is given left, top, right and bottom, computed from position and size. For
				// example, X=16, Y=32, Width=8, Height=8 gives (16, 32, 24, 40).
				var rect = new Rect( rgnX, rgnY, rgnX + rgnWidth, rgnY + rgnHeight );

				_resourceCollection.Add( regionId, 
				                         CheckChangeOrigin( containerSprite.Cut( rect ), region ) );
			}
		}
		/// <summary>
		/// Replaces only the axes that have an attribute. For example, origin (0, 0) with
		/// OriginY="10" becomes (0, 10). With neither attribute present, the sprite is returned as
		/// it came in.
		/// </summary>
		private Sprite CheckChangeOrigin( Sprite sprite, XmlNode node )
		{
			var origin = sprite.Origin;
			string originX = GetAttrValue( node, "OriginX" );
			string originY = GetAttrValue( node, "OriginY" );

			if ( null != originX
			     || null != originY )
			{
				if ( null != originX ) origin.X = int.Parse( originX );
				if ( null != originY ) origin.Y = int.Parse( originY );

				return sprite.MoveOriginTo( origin );
			}
			else
			{
				return sprite;
			}
		}
		/// <summary>
		/// Items are added in document order, and each Ref must name a sprite registered by an
		/// atlas or texture.
		/// </summary>
		private void ParseLists( XmlNodeList xmlNodeList )
		{
			foreach ( XmlNode listNode in xmlNodeList )
			{
				string id = GetAttrValue( listNode, "Id" );
				var spriteList = new SpriteList();

				ProcessListItems( spriteList, listNode.SelectNodes( "Item" ) );

				_resourceCollection.Add( id, spriteList );
			}
		}
		private void ProcessListItems( SpriteList list, XmlNodeList xmlNodeList )
		{
			foreach ( XmlNode itemNode in xmlNodeList )
			{
				string sourceRef = GetAttrValue( itemNode, "Ref" );
				Sprite sprite = _resourceCollection.Get< Sprite >( sourceRef );
				list.Add( sprite );
			}
		}
		/// <summary>
		/// The source sprite is fetched by SourceRef, and SplitX and SplitY are parsed as integers
		/// and passed to SpriteGrid.
		/// </summary>
		private void ParseGrids( XmlNodeList xmlNodeList )
		{
			foreach ( XmlNode gridNode in xmlNodeList )
			{
				string id = GetAttrValue( gridNode, "Id" );
				string sourceRef = GetAttrValue( gridNode, "SourceRef" );
				int splitX = int.Parse( GetAttrValue( gridNode, "SplitX" ) );
				int splitY = int.Parse( GetAttrValue( gridNode, "SplitY" ) );

				Sprite source = _resourceCollection.Get< Sprite >( sourceRef );

				var spriteGrid = new SpriteGrid( source, splitX, splitY );

				_resourceCollection.Add( id, spriteGrid );
			}
		}
		private void ParseFonts( XmlNodeList fonts )
		{
			foreach ( XmlNode fontNode in fonts )
			{
				string fontName = GetAttrValue( fontNode, "Name" );
				// Without an Id, the font is registered under its Name.
				string fontId = GetAttrValue( fontNode, "Id" ) ?? fontName;
				string glyphsRef = GetAttrValue( fontNode, "Glyphs" );

				SpriteFont font;
				
				if ( null != glyphsRef )
				{
					Sprite glyphsTexture = _resourceCollection.Get< Sprite >( glyphsRef );

					// With Glyphs given, the path is Name plus ".fnt" in the Fonts section, and
					// the glyph sprite is passed along. For example, Name Arial gives a path
					// ending in \Arial.fnt.
					font = new SpriteFont( MakeResourcePath( ResourceSection.Fonts, fontName + ".fnt" ),
					                       glyphsTexture );
				}
				else
				{
					// Without Glyphs, Name is used as the whole file path.
					font = new SpriteFont( MakeResourcePath( ResourceSection.Fonts, fontName ) );
				}
				
				// Registered once as a disposable and once under its id.
				_resourceCollection.AddDisposable( font );

				_resourceCollection.Add( fontId, font );
			}
		}
		private void ParseCursors( XmlNodeList cursors )
		{
			foreach ( XmlNode cursorNode in cursors )
			{
				string id = GetAttrValue( cursorNode, "Id" );
				string systemCursorId = GetAttrValue( cursorNode, "SystemName" );
				string file = GetAttrValue( cursorNode, "File" );
				string spriteRef = GetAttrValue( cursorNode, "SpriteRef" );

				// SystemName and File may not both be given; SpriteRef may accompany either one.
				if ( null != systemCursorId && null != file )
				{
					throw new ResourceFileParseException( "SystemName and Cursor file both appears in"
					                                      + " cursor definition. But they are mutual exclusinve." );
				}
				
				// When neither SystemName nor File is given, the cursor is Cursors.Default.
				Cursor systemCursor = Cursors.Default;
				Sprite sprite = null;
				
				if ( null != systemCursorId )
				{
					systemCursor = ResolveCursorSystemName( systemCursorId );
				} 
				
				if ( null != file )
				{
					systemCursor = LoadCursor( file );
					// Only cursors loaded from a file are registered for disposal; named system
					// cursors come from the Cursors class.
					_resourceCollection.AddDisposable( systemCursor );
				}

				if ( null != spriteRef )
				{
					sprite = _resourceCollection.Get< Sprite >( spriteRef );
				}
				
				GameCursor gameCursor = ( null != sprite ) ? 
											new GameCursor( systemCursor, sprite ) : 
											new GameCursor( systemCursor );
			
				_resourceCollection.Add( id, gameCursor );
			}
		}

		/*
		 * Resolves cursor by its name from Cursors class
		 */
		private Cursor ResolveCursorSystemName( string systemName )
		{
			// Looks up a public static property of Cursors whose name matches exactly, including
			// letter case. For example, "Hand" yields Cursors.Hand.
			var cursorNameProperty = typeof( Cursors )
											.GetProperty( systemName,
															System.Reflection.BindingFlags.Static |
															System.Reflection.BindingFlags.Public );
		
			if ( null == cursorNameProperty )
			{
				throw new ResourceFileParseException( "System cursor name '{0}' can't be resolved!",
														systemName );
			}
			
			return ( Cursor ) cursorNameProperty.GetValue( null, null );
		}
		
		/*
		 * Loads cursor from file
		 */
		private Cursor LoadCursor( string cursorFile )
		{
			// The file path is resolved against the Cursors section directory.
			var cursorResource = new ResourceFileInfo( MakeResourcePath( ResourceSection.Cursors,
																			cursorFile ) );
		
			// The stream is closed once the Cursor constructor returns.
			using ( var cursorStream = cursorResource.OpenStream() )
			{
				return new Cursor( cursorStream );
			}
		}
		#endregion
		
		#region Xml Helpers
		/*
		 * Gets attribute value from Xml Node
		 */
		private string GetAttrValue( XmlNode node, string attributeName )
		{
			// The Attributes indexer yields null for a missing attribute, which callers use to
			// mean "not specified".
			var attr = node.Attributes[ attributeName ];

			return attr != null ? attr.Value : null;
		}
		private string GetAttrValue( XmlNode node, string attributeName, string defaultValue )
		{
			var attr = node.Attributes[ attributeName ];
			// The default is used only when the attribute is missing; an attribute with an empty
			// value returns the empty string.
			return attr != null ? attr.Value : defaultValue;
		}
		#endregion
	}
}
