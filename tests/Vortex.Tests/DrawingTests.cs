/*
 * Drives the drawing layer through TestWindow and checks what reaches the device. The checks cover
 * performance counters such as batches, vertices and primitives, pixels read back from surfaces,
 * and, through reflection, the vertex and index memory the canvas's renderer stages. Draw calls on
 * the stubbed Direct3DDevice9 put no pixels on a surface, so pixel checks only see clears and
 * direct surface writes, while drawn shapes are checked through counters and staged data. Counter
 * asserts after a later Frame expect only that frame's work, as the repeated VerticesDrawn and
 * PrimitivesDrawn checks show. The helpers depend on the private field names _renderer, _stream,
 * _vertexDataPtr, _indexDataPtr and _floatConstCache.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Vortex.Drawing;
using Vortex.Drawing.Particles;
using Vortex.Drawing.Performance;
using Vortex.Drawing.Utils;
using Vortex.Interop.Direct3D;
using Xunit;
using PixelFormat = Vortex.Interop.Direct3D.PixelFormat;

namespace Vortex.Tests
{
	public class DrawingTests
	{
		/// <summary>
		/// Opaque pure green, which reads back as Color.FromArgb(0, 255, 0) after a clear.
		/// </summary>
		private static readonly ColorU Green = new ColorU(0, 255, 0);

		[Fact]
		public void PrimitivesAreBatchedUntilCanvasStateChanges()
		{
			using (var window = new TestWindow())
			{
				window.Frame(canvas =>
				{
					canvas.Clear(ColorU.Red);
					canvas.DrawFilledRect(10, 10, 20, 20, ColorU.White);
					canvas.DrawFilledEllipse(40, 10, 20, 20, ColorU.White);
					// The clipping scope changes canvas state on entry and on exit, so the rect
					// inside it cannot join the rect and ellipse drawn before it.
					using (canvas <= new Clipping(0, 0, 50, 50))
					{
						canvas.DrawFilledRect(0, 0, 5, 5, ColorU.White);
					}
					canvas.DrawLine(0, 0, 10, 10, ColorU.White);
					canvas.DrawRect(5, 5, 10, 10, ColorU.White);
					canvas.DrawEllipse(5, 5, 10, 10, ColorU.White);
					canvas.DrawPolygon(new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 10) }, ColorU.White);
				});
				// Triangles: rect (4, 2) + ellipse (65, 64) in one batch, the clipped rect in a second.
				// Lines: line (2, 1) + rect (4, 4) + ellipse (64, 64) + polygon (3, 3) in a third.
				Assert.Equal(3, window[DeviceCounter.BatchesRendered]);
				// The vertices split into 4 + 65 + 4 = 73 for the triangles and 2 + 4 + 64 + 3 =
				// 73 for the lines, 146 in all.
				Assert.Equal(4 + 65 + 4 + 2 + 4 + 64 + 3, window[DeviceCounter.VerticesDrawn]);
				// By kind: 2 + 64 + 2 = 68 triangles and 1 + 4 + 64 + 3 = 72 lines, 140 in all.
				Assert.Equal(2 + 64 + 2 + 1 + 4 + 64 + 3, window[DeviceCounter.PrimitivesDrawn]);
				// The point (100, 100) lies outside every shape, so it keeps the red of the clear.
				Assert.Equal(Color.FromArgb(255, 0, 0), TestWindow.Pixel(window.Device.Context.Backbuffer, 100, 100));
			}
		}

		[Fact]
		public void StateScopesRestoreEveryStateOfTheirChain()
		{
			using (var window = new TestWindow())
			{
				Canvas2D canvas = window.Canvas;
				var additive = new Blending(D3DBlend.One, D3DBlend.One, BlendOperation.Add);
				var clipping = new Clipping(1, 2, 3, 4);
				// The chain pushes blending, shader, clipping and rotation as one scope, and
				// disposing that scope must undo all four.
				using (canvas <= additive <= PixelShader.Default <= clipping <= new Rotation((float)Math.PI, 5, 5))
				{
					Assert.Same(additive, canvas.Blending);
					Assert.Same(clipping, canvas.Clipping);
					// A rotation by pi about (5, 5) puts cos pi = -1 in M11, and since sin pi is 0
					// the origin moves to TX = 5 - (-1 × 5) = 10.
					Assert.Equal(-1f, canvas.Transform.M11, 3);
					Assert.Equal(10f, canvas.Transform.TX, 3);
				}
				Assert.Same(Blending.Normal, canvas.Blending);
				Assert.Null(canvas.Clipping);
				Assert.True(canvas.Transform.IsEmpty);
			}
		}

		[Fact]
		public void TexturesLoadFromFilesAndBitmapsAndDrawAsSpritesGridsAndFrames()
		{
			using (var window = new TestWindow())
			using (var fromFile = new Texture("{data}\\sprite.png"))
			using (var bitmap = new Bitmap(6, 6))
			{
				bitmap.SetPixel(5, 5, Color.Lime);
				using (var fromBitmap = new Texture(bitmap))
				{
					Assert.Equal(new Size(8, 4), fromFile.Size);
					Assert.Equal(Color.FromArgb(255, 0, 0), TestWindow.Pixel(fromFile.Surface, 3, 0));
					Assert.Equal(Color.FromArgb(0, 0, 255), TestWindow.Pixel(fromFile.Surface, 4, 3));
					Assert.Equal(PixelFormat.A8R8G8B8, fromBitmap.Format);
					Assert.Equal(Color.Lime.ToArgb(), TestWindow.Pixel(fromBitmap.Surface, 5, 5).ToArgb());

					// Two columns and one row split the 8 by 4 texture into two 4 by 4 cells. The
					// second cell ends at the texture's corner (8, 4), and its texture coordinates
					// start halfway across at U 0.5 and reach V 1 at the bottom.
					SpriteGrid grid = fromFile.ToGrid(2, 1);
					Assert.Equal(new Rect(4, 0, 8, 4).RightBottom, grid[1, 0].Region.RightBottom);
					Assert.Equal(new Vector2(0.5f, 1), grid[1, 0].TransformedRegion.LeftBottom);

					window.Frame(canvas =>
					{
						canvas.DrawSprite(20, 20, grid[0], ColorU.White);
						canvas.DrawSprite(30, 20, grid[1], ColorU.White);
						canvas.DrawFrame(new Rect(0, 0, 60, 60), fromBitmap.ToSprite(), new Vector2(2, 2), true, ColorU.White);
					});
					// Two sprites of one texture share a batch; the frame's nine parts use another texture.
					Assert.Equal(2, window[DeviceCounter.BatchesRendered]);
					// Each sprite and each of the frame's nine parts is one 4-vertex quad: 11
					// quads make 44 vertices.
					Assert.Equal((2 + 9) * 4, window[DeviceCounter.VerticesDrawn]);

					// A filled rect sets every corner's UV1, whatever an earlier batch left in the stream.
					window.Frame(canvas =>
					{
						canvas.DrawSprite(20, 20, grid[0], ColorU.White);
						canvas.DrawFilledRect(0, 0, 5, 5, ColorU.White);
					});
					Assert.Equal(new Vector2(1, 0), StagedVertex(window.Canvas, 1).UV1);
					// A sprite takes the Z of its scope, not the one an earlier batch left.
					window.Frame(canvas =>
					{
						using (canvas <= 0.9f) canvas.DrawFilledRect(0, 0, 5, 5, ColorU.White);
						using (canvas <= 0.25f) canvas.DrawSprite(20, 20, grid[0], ColorU.White);
					});
					Assert.Equal(0.25f, StagedVertex(window.Canvas, 3).Z);
				}
				// A missing file and a file that is not an image fail differently: the first with
				// FileNotFoundException, the second with InvalidOperationException.
				Assert.Throws<FileNotFoundException>(() => new Texture("{data}\\missing.png"));
				Assert.Throws<InvalidOperationException>(() => new Texture("{data}\\sample.txt"));
			}
		}

		/// <summary>
		/// A vertex of the last batch, as the canvas's renderer staged it.
		/// </summary>
		private static unsafe Vertex2D StagedVertex(Canvas2D canvas, int index)
		{
			// Reads the staging memory as Vertex2D records. The index is not range-checked, so it
			// must fall within what the last batch staged.
			return ((Vertex2D*)Staged(canvas, "_vertexDataPtr"))[index];
		}

		/// <summary>
		/// The memory in which the canvas's renderer stages vertices or indices.
		/// </summary>
		private static IntPtr Staged(Canvas2D canvas, string field)
		{
			const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// If any of these private fields is renamed, GetField returns null and the next
			// GetValue throws NullReferenceException, failing every test that uses this helper.
			object renderer = typeof(Canvas2D).GetField("_renderer", Private).GetValue(canvas);
			object stream = renderer.GetType().GetField("_stream", Private).GetValue(renderer);
			return (IntPtr)stream.GetType().GetField(field, Private).GetValue(stream);
		}

		[Fact]
		public void TextIsDrawnMeasuredAndLaidOutWithBuiltInAndLoadedFonts()
		{
			using (var window = new TestWindow())
			{
				SpriteFont tahoma = SpriteFont.Default;
				Assert.Equal(16f, tahoma.LineHeight);
				// Two lines of 16 give a height of 32, and the widest line, abc, is 3 × 7 = 21
				// wide.
				Assert.Equal(new Vector2(21, 32), Canvas2D.MeasureText(tahoma, "abc\nde"));
				// FontOptions(1, 4) adds 1 per letter of the widest line, 21 + 3 = 24, and 4 to
				// the height, 32 + 4 = 36.
				Assert.Equal(new Vector2(24, 36), Canvas2D.MeasureText(tahoma, "abc\nde", new FontOptions(1, 4)));

				var mini = new SpriteFont("{data}\\mini");
				Assert.Equal(10f, mini.LineHeight);
				Assert.Equal(new Vector2(-1, 0), mini['B'].Glyph.Origin);
				// 'A' advances 6, 'B' 9, and the missing 'C' falls back to '?' (5).
				Assert.Equal(new Vector2(20, 10), Canvas2D.MeasureText(mini, "ABC"));

				window.Frame(canvas =>
				{
					canvas.DrawText(tahoma, new Vector2(0, 0), "Hi\nyou", ColorU.White);
					// 10 letters of 7 pixels break into two lines of 40 pixels at most.
					canvas.DrawTextLayout(tahoma, new Rect(0, 0, 40, 100), "ab cd efgh", TextLayout.HCenter, ColorU.White);
				});
				// That is 14 characters: Hi and you, with the newline not drawn, then ab cd with
				// its inner space and efgh; the space at the line break is not drawn.
				Assert.Equal(2 + 3 + 5 + 4, window[DeviceCounter.TextCharDrawn]);
				// Every drawn character is one quad of 4 vertices, 56 in all.
				Assert.Equal((2 + 3 + 5 + 4) * 4, window[DeviceCounter.VerticesDrawn]);
			}
		}

		[Fact]
		public void RenderTargetsAreDrawnIntoAndFollowTheDeviceReset()
		{
			using (var window = new TestWindow())
			using (var target = new TargetTexture(32, 16))
			using (var auto = new AutoTargetTexture(window.Device.Context))
			using (var discarded = new AutoTargetTexture(window.Device.Context))
			using (var texture = new Texture(new Bitmap(2, 2)))
			{
				// A shared-Z target borrows the context's Z-buffer from the start.
				Assert.True(auto.HasZBuffer);
				// One opaque green pixel at (0, 0) and three zero pixels, written straight into
				// the texture's memory.
				texture.Surface.SetData(new[] { unchecked((int)0xFF00FF00), 0, 0, 0 }, PixelFormat.A8R8G8B8);
				int resets = 0;
				window.Device.AfterReset += device => resets++;

				window.Frame(canvas =>
				{
					target.Canvas.Clear(Green);
					auto.Canvas.Clear(ColorU.Red);
					canvas.Clear(ColorU.Black);
				});
				Assert.Equal(Color.FromArgb(0, 255, 0), TestWindow.Pixel(TestWindow.SurfaceOf(target), 31, 15));
				// The automatic target takes the context's size, 160 by 120, hence the corner
				// (159, 119).
				Assert.Equal(Color.FromArgb(255, 0, 0), TestWindow.Pixel(TestWindow.SurfaceOf(auto), 159, 119));
				Assert.Equal(Color.FromArgb(0, 0, 0), TestWindow.Pixel(window.Device.Context.Backbuffer, 0, 0));

				// Resizing the primary context resets the device: target textures are made anew,
				// the automatic one at the new size (one disposed before stays as it was), and
				// textures keep their pixels.
				discarded.Dispose();
				window.Device.Context.Resize(200, 100);
				Assert.Equal(new Size(160, 120), discarded.Size);
				Assert.Equal(1, resets);
				Assert.Equal(new Size(200, 100), window.Device.Context.Backbuffer.Size);
				Assert.Equal(new Size(200, 100), auto.Size);
				Assert.Equal(new Vector2(200, 100), auto.Canvas.Size);
				// The recreated target reads back black, not the green cleared into it before the
				// reset.
				Assert.Equal(Color.FromArgb(0, 0, 0), TestWindow.Pixel(TestWindow.SurfaceOf(target), 31, 15));
				Assert.Equal(Color.FromArgb(0, 255, 0), TestWindow.Pixel(texture.Surface, 0, 0));
				// A red clear after the reset shows the recreated target can still be drawn into.
				window.Frame(canvas => target.Canvas.Clear(ColorU.Red));
				Assert.Equal(Color.FromArgb(255, 0, 0), TestWindow.Pixel(TestWindow.SurfaceOf(target), 0, 0));
			}
		}

		[Fact]
		public void SurfacePixelsCopyToAndFromBitmapsAndArrays()
		{
			using (var window = new TestWindow())
			using (var texture = new Texture(4, 4, PixelFormat.A8R8G8B8))
			using (var source = new Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
			{
				source.SetPixel(1, 1, Color.FromArgb(10, 20, 30));
				// The 2 by 2 bitmap lands at (2, 2), so its pixel (1, 1) ends up at (3, 3).
				texture.Surface.SetBitmapData(new Rectangle(2, 2, 2, 2), source);
				Assert.Equal(Color.FromArgb(10, 20, 30), TestWindow.Pixel(texture.Surface, 3, 3));

				int[] pixels = texture.Surface.GetData<int>(new Rectangle(3, 3, 1, 1), PixelFormat.A8R8G8B8);
				// Opaque (10, 20, 30) as 0xAARRGGBB gives the bytes FF, 0A, 14, 1E.
				Assert.Equal(unchecked((int)0xFF0A141E), pixels[0]);

				// 0xF800 in R5G6B5 is red 31, green 0 and blue 0; widening 5 bits to 8 gives 31 <<
				// 3 | 31 >> 2 = 255, hence pure red in the bitmap.
				texture.Surface.SetData(new Rectangle(0, 0, 1, 1), new short[] { unchecked((short)0xF800) }, PixelFormat.R5G6B5);
				using (Bitmap copy = texture.Surface.ToBitmap(new Rectangle(0, 0, 2, 2)))
				{
					Assert.Equal(Color.FromArgb(255, 0, 0), copy.GetPixel(0, 0));
				}
				// An array is read and written from its start index on.
				int[] row = { 1, 2, 3 };
				texture.Surface.GetData(new Rectangle(3, 3, 1, 1), row, 1, 1, PixelFormat.A8R8G8B8);
				Assert.Equal(new[] { 1, unchecked((int)0xFF0A141E), 3 }, row);
				texture.Surface.SetData(new Rectangle(1, 1, 1, 1), new[] { 0, unchecked((int)0xFF00FF00) }, 1, 1, PixelFormat.A8R8G8B8);
				Assert.Equal(Color.FromArgb(0, 255, 0), TestWindow.Pixel(texture.Surface, 1, 1));
				// A 2 by 2 region at (3, 3) runs past the edge of the 4 by 4 surface.
				Assert.Throws<ArgumentException>(() => texture.Surface.GetData<int>(new Rectangle(3, 3, 2, 2), PixelFormat.A8R8G8B8));
				// 2-byte short elements cannot carry the 4-byte A8R8G8B8 pixels.
				Assert.Throws<ArgumentException>(() => texture.Surface.GetData<short>(PixelFormat.A8R8G8B8));
			}
		}

		[Fact]
		public void GraphicsDrawOnASurfaceBetweenLockAndUnlock()
		{
			using (var window = new TestWindow())
			using (var texture = new Texture(4, 4, PixelFormat.A8R8G8B8))
			{
				Graphics graphics = texture.Surface.LockGraphics();
				graphics.FillRectangle(Brushes.Red, 0, 0, 2, 2);
				texture.Surface.UnlockGraphics(graphics);
				Assert.Equal(Color.FromArgb(255, 0, 0), TestWindow.Pixel(texture.Surface, 1, 1));
				// The point (2, 2) lies outside the filled 2 by 2 square and stays transparent
				// black.
				Assert.Equal(Color.FromArgb(0, 0, 0, 0), TestWindow.Pixel(texture.Surface, 2, 2));

				// A second lock after an unlock must work again.
				graphics = texture.Surface.LockGraphics();
				Assert.NotNull(graphics);
				texture.Surface.UnlockGraphics(graphics);
			}
		}

		[Fact]
		public void VertexBufferIsDrawnAsOneBatch()
		{
			using (var window = new TestWindow())
			using (var buffer = new VertexBuffer(PrimitiveType.TriangleList))
			{
				// Each of the two points becomes three vertices, 6 in all, forming 2 triangles.
				buffer.AddObjects(new[] { new Vector2(0, 0), new Vector2(10, 10) },
					point => new[] { new Vertex2D(point), new Vertex2D(point + Vector2.UnitX), new Vertex2D(point + Vector2.UnitY) });
				buffer.Update();
				Assert.Equal(6, buffer.VertexCount);

				window.Frame(canvas =>
				{
					canvas.DrawFilledRect(0, 0, 5, 5, ColorU.White);
					canvas.DrawBuffer(buffer, ColorU.Red);
				});
				// The rect and the buffer are drawn as separate batches: 4 + 6 vertices and 2 + 2
				// triangles.
				Assert.Equal(2, window[DeviceCounter.BatchesRendered]);
				Assert.Equal(4 + 6, window[DeviceCounter.VerticesDrawn]);
				Assert.Equal(2 + 2, window[DeviceCounter.PrimitivesDrawn]);

				// A line strip of three points is two lines.
				using (var strip = new VertexBuffer(PrimitiveType.ListStrip))
				{
					strip.AddObjects(new[] { Vector2.Zero, Vector2.UnitX, Vector2.UnitY }, point => new[] { new Vertex2D(point) });
					strip.Update();
					window.Frame(canvas => canvas.DrawBuffer(strip));
					Assert.Equal(2, window[DeviceCounter.PrimitivesDrawn]);
					// Two strips never run into one, which would bridge them with two more triangles.
					var quad = new[] { new Vertex2D(Vector2.Zero), new Vertex2D(Vector2.UnitX), new Vertex2D(Vector2.UnitY), new Vertex2D(Vector2.Unit) };
					window.Frame(canvas =>
					{
						canvas.DrawPrimitives(null, quad, PrimitiveType.TriangleStrip, DrawingFlags.None);
						canvas.DrawPrimitives(null, quad, PrimitiveType.TriangleStrip, DrawingFlags.None);
					});
					Assert.Equal(4, window[DeviceCounter.PrimitivesDrawn]);
				}
			}
		}

		[Fact]
		public unsafe void PixelShaderFromFileWithIncludeTakesItsParameters()
		{
			using (var window = new TestWindow())
			using (var shader = new PixelShader("{data}\\tint.fx"))
			{
				// The included default is set when the shader is made.
				Assert.Equal(new[] { 1f, 0.5f, 0.25f, 1f }, FloatConstants(shader, 0, 4));
				Assert.True(shader.Params.Contains("strength"));

				shader.Params.Set("strength", 2f);
				// strength is a scalar in the register after tint, floats 4 to 7, so only x takes
				// the 2 and the rest stay zero.
				Assert.Equal(new[] { 2f, 0f, 0f, 0f }, FloatConstants(shader, 4, 4));
				window.Frame(canvas =>
				{
					using (canvas <= shader)
					{
						canvas.DrawFilledRect(0, 0, 5, 5, ColorU.White);
						// Set inside the shader's scope after a draw, yet the cache must still
						// take the new tint.
						shader.Params.Set("tint", new Vector4 { X = 0.5f });
					}
				});
				Assert.Equal(new[] { 0.5f, 0f, 0f, 0f }, FloatConstants(shader, 0, 4));

				Assert.Throws<ArgumentException>(() => shader.Params.Set("missing", 1f));
				// A matrix given for the scalar strength is refused, just like an unknown name.
				Assert.Throws<ArgumentException>(() => shader.Params.Set("strength", new Matrix()));
				Assert.Throws<InvalidOperationException>(() => new PixelShader("{data}\\tint.fx", "main"));
			}
		}

		private static float[] FloatConstants(Shader shader, int start, int count)
		{
			object cache = typeof(ShaderParamCollection).GetField("_floatConstCache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shader.Params);
			byte[] data = (byte[])cache.GetType().GetProperty("Data").GetValue(cache);
			float[] values = new float[count];
			// start and count are in floats of 4 bytes each, so register n starts at float 4n.
			Buffer.BlockCopy(data, start * 4, values, 0, count * 4);
			return values;
		}

		[Fact]
		public unsafe void LineStylesDrawStrokedQuadsWithTheStrokeTexture()
		{
			using (var window = new TestWindow())
			{
				var style = new LineStyle(LineStroke.Dashed, 2);
				Assert.Equal(new Vector2(64, 8), LineStroke.Dashed.PatternProvider.ToSprite().Size);
				window.Frame(canvas =>
				{
					canvas.DrawLine(0, 0, 10, 0, style, ColorU.White);
					canvas.DrawRect(0, 0, 10, 10, style, ColorU.White);
					canvas.DrawPolyline(new[] { new Vector2(0, 0), new Vector2(5, 5), new Vector2(9, 0) }, style, ColorU.White);
					canvas.DrawLine(3, 3, 3, 3, style, ColorU.White);
				});
				// One quad a segment; a line of no length adds nothing.
				Assert.Equal((1 + 4 + 2) * 4, window[DeviceCounter.VerticesDrawn]);
				// The line, the rect's 4 sides and the polyline's 2 segments make 7 quads and 28
				// vertices, all in one batch.
				Assert.Equal(1, window[DeviceCounter.BatchesRendered]);

				// An open polyline of three points has two segments and one joint: 15 indices, and none past them.
				ushort* indices = (ushort*)Staged(window.Canvas, "_indexDataPtr");
				// A sentinel in slot 15, right after the 15 expected indices, shows whether
				// drawing the joint writes past them.
				indices[15] = 0xFFFF;
				window.Frame(canvas => canvas.DrawPolylineExperimental(new[] { new Vector2(0, 0), new Vector2(5, 5), new Vector2(9, 0) }, 0, 3, style, ColorU.White, false));
				Assert.Equal(15, window[DeviceCounter.IndicesDrawn]);
				// The slot still holds 0xFFFF, so nothing was staged beyond the 15 counted
				// indices.
				Assert.Equal(0xFFFF, indices[15]);
			}
		}

		private class Spark : BaseParticle
		{
			public Spark(ISpriteSource sprite) : base(sprite, 1f)
			{
			}
		}

		private class SparkProvider : IParticleProvider
		{
			/// <summary>
			/// Must be set before Emit, because every Spark is made with it.
			/// </summary>
			public ISpriteSource Sprite;

			public BaseParticle CreateParticle()
			{
				return new Spark(Sprite);
			}
		}

		[Fact]
		public void ParticleSystemEmitsUpdatesAndDrawsParticles()
		{
			using (var window = new TestWindow())
			using (var texture = new Texture(new Bitmap(4, 4)))
			{
				var system = new ParticleSystem(new SparkProvider { Sprite = texture });
				system.Emitter.Location = new Vector2(50, 50);
				// Particles are placed between 10 and 20 from the emitter, and the range below
				// allows 0.01 of float error.
				system.Emitter.DistributionRange = new Range(10, 20);
				// With Continous off, Update makes no new particles, so only the 8 from Emit
				// exist.
				system.Continous = false;
				system.Emit(8);
				foreach (BaseParticle particle in system.Collection.Particles)
				{
					float distance = (particle.XY - system.Emitter.Location).Length();
					Assert.InRange(distance, 9.99f, 20.01f);
				}

				system.Update(0.5f);
				Assert.Equal(8, system.Collection.Count);
				window.Frame(canvas => system.Collection.Draw(canvas, false));
				Assert.Equal(8 * 4, window[DeviceCounter.VerticesDrawn]);
				// The first vertex of the eighth particle's quad, at index 7 × 4 = 28.
				Vector2 newest = StagedVertex(window.Canvas, 7 * 4).XY;
				window.Frame(canvas => system.Collection.Draw(canvas, true));
				// Drawn in reverse, the newest particle comes first, at index 0.
				Assert.Equal(newest, StagedVertex(window.Canvas, 0).XY);

				system.Update(0.6f);
				// After 0.5 + 0.6 = 1.1 in all, every particle is gone.
				Assert.Equal(0, system.Collection.Count);
				Assert.Throws<ArgumentNullException>(() => system.Collection = null);
			}
		}

		[Fact]
		public void BitmapAtlasPacksImagesIntoNamedSprites()
		{
			using (var window = new TestWindow())
			using (var wide = new Bitmap(10, 3))
			{
				wide.SetPixel(9, 2, Color.Lime);
				var atlas = new BitmapAtlas();
				atlas.AddImage("file", "{data}\\sprite.png");
				atlas.AddImage("wide", wide);
				using (Texture texture = atlas.ToTexture(PixelFormat.A8R8G8B8, new Size(2, 2)))
				{
					Sprite file = texture.Sprites["file"], packed = texture.Sprites["wide"];
					Assert.Equal(new Vector2(8, 4), file.Size);
					Assert.Equal(new Vector2(10, 3), packed.Size);
					// The 10-pixel-wide image and its spacing fit in a texture 16 pixels wide.
					Assert.Equal(16, texture.Size.Width);
					Assert.Equal(new Vector2(1, 1), file.Region.LeftTop);
					Assert.Equal(Color.FromArgb(0, 0, 255), TestWindow.Pixel(texture.Surface, (int)file.Region.Left + 7, 1));
					Assert.Equal(Color.Lime.ToArgb(), TestWindow.Pixel(texture.Surface, (int)packed.Region.Right - 1, (int)packed.Region.Bottom - 1).ToArgb());
					// Images are at least 2 pixels apart, the spacing given to ToTexture.
					Assert.True(packed.Region.Top >= file.Region.Bottom + 2);
				}
			}
		}

		[Fact]
		public void MultiContextDeviceDrawsToASecondWindow()
		{
			using (var first = new Form { ClientSize = new Size(50, 50) })
			using (var second = new Form { ClientSize = new Size(90, 70) })
			{
				first.Show();
				second.Show();
				// Lets both forms process their pending messages, so they are shown before the
				// device takes their handles.
				Application.DoEvents();
				var device = new MultiContextDevice(first.Handle);
				try
				{
					// A second context, with its own back buffer, for the second window; it takes
					// that window's client size.
					DrawingContext context = device.CreateContext(second.Handle, true);
					Assert.Equal(second.ClientSize, context.Size);
					Assert.True(device.BeginScene());
					context.Canvas.Clear(Green);
					context.Canvas.DrawFilledRect(0, 0, 5, 5, ColorU.White);
					device.EndScene();
					context.Present();
					// The bottom-right pixel of the 90 by 70 buffer is green, because the clear
					// fills the whole back buffer.
					Assert.Equal(Color.FromArgb(0, 255, 0), TestWindow.Pixel(context.Backbuffer, second.ClientSize.Width - 1, 69));
					// Only the 5 by 5 rect was drawn, which is 4 vertices.
					Assert.Equal(4, device.PerfMonitor[DeviceCounter.VerticesDrawn]);
					Assert.True(context.HasZBuffer);
				}
				finally
				{
					// The device is disposed before the forms, even when an assert fails.
					device.Dispose();
				}
			}
		}
	}
}
