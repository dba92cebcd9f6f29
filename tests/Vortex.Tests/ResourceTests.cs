/*
 * Loads an XML resource file and looks up sprites, sprite lists and grids, atlas regions, fonts
 * and cursors by id and type. Each test runs inside a TestWindow so that a device exists while the
 * resources load and are disposed. The second test separates a file that breaks the schema, which
 * throws, from a missing file, which just returns false.
 */
using System.Windows.Forms;
using Vortex.Drawing;
using Vortex.Resources;
using Xunit;

namespace Vortex.Tests
{
	public class ResourceTests
	{
		[Fact]
		public void ResourceFileLoadsSpritesFontsAndCursorsById()
		{
			using (new TestWindow())
			{
				ResourceCollection resources;
				// TryLoad returns the collection through its out parameter, and the using below
				// disposes it before the window goes.
				Assert.True(ResourceCollection.TryLoad("{data}\\game.resources.xml", out resources));
				using (resources)
				{
					Sprite sheet = resources.Get<Sprite>("sheet");
					Assert.Equal(new Vector2(8, 4), sheet.Size);
					Assert.Equal(Vector2.Zero, sheet.Origin);
					Assert.Equal(TextureFilter.Point, sheet.Texture.Options.Filter);

					Sprite right = resources.Get<Sprite>("right");
					Assert.Equal(new Vector2(4, 0), right.Region.LeftTop);
					Assert.Equal(new Vector2(1, 2), right.Origin);

					// The list must hold the very same Sprite instances that Get returns for
					// "left" and "right".
					Assert.Equal(new[] { resources.Get<Sprite>("left"), right }, resources.Get<SpriteList>("both"));
					Assert.Equal(8, resources.Get<SpriteGrid>("cells").Count);
					// The grid has 8 cells, and the cell at column 3, row 1 is 2×2.
					Assert.Equal(new Vector2(2, 2), resources.Get<SpriteGrid>("cells")[3, 1].Size);

					Sprite atlas = resources.Get<Sprite>("atlas");
					// Named atlas regions share one texture with the atlas sprite.
					Assert.Same(atlas.Texture, resources.Get<Sprite>("packed").Texture);
					Assert.Equal(new Vector2(2, 2), resources.Get<Sprite>("corner").Size);
					Assert.Same(atlas.Texture, resources.Get<Sprite>("corner").Texture);

					Assert.Equal(10f, resources.Get<SpriteFont>("small").LineHeight);

					GameCursor pointer = resources.Get<GameCursor>("pointer");
					Assert.Same(Cursors.Hand, pointer.SystemCursor);
					Assert.Same(resources.Get<Sprite>("left"), pointer.CursorSprite);
					Assert.Null(resources.Get<GameCursor>("blank").CursorSprite);

					Sprite missing;
					// "small" is a SpriteFont, so asking for it as a Sprite returns false instead
					// of throwing, while an unknown id passed to Get throws ResourceException.
					Assert.False(resources.TryGet("small", out missing));
					Assert.Throws<ResourceException>(() => resources.Get<Sprite>("nothing"));
				}
				// GameCursor.Blank still has a system cursor after the collection is disposed.
				Assert.NotNull(GameCursor.Blank.SystemCursor);
			}
		}

		[Fact]
		public void ResourceFilesThatBreakTheSchemaOrAreMissingAreRefused()
		{
			using (new TestWindow())
			{
				ResourceCollection resources;
				// A schema-breaking file makes TryLoad throw, and the message counts the errors,
				// here 2.
				var error = Assert.Throws<ResourceFileParseException>(() => ResourceCollection.TryLoad("{data}\\broken.resources.xml", out resources));
				Assert.Contains("2 error(s)", error.Message);
				Assert.False(ResourceCollection.TryLoad("{data}\\missing.resources.xml", out resources));
				Assert.Null(resources);
			}
		}
	}
}
