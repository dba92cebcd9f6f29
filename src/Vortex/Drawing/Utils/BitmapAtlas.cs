using System;
using System.Collections.Generic;
using System.Drawing;
using Vortex.IO;
using PixelFormat = Vortex.Interop.Direct3D.PixelFormat;

namespace Vortex.Drawing.Utils
{
	/// <summary>
	/// Packs images into one texture: each image becomes a named sprite of that texture.
	/// </summary>
	public class BitmapAtlas
	{
		/// <summary>
		/// An image waiting to be packed.
		/// </summary>
		public interface AtlasEntry
		{
			Size ImageSize { get; }

			void LoadOnSurface(Surface surface, Rectangle region);
		}

		private readonly Dictionary<string, AtlasEntry> _entries = new Dictionary<string, AtlasEntry>();

		/// <summary>
		/// Adds an image file (any resource name that <see cref="ResourceFileInfo"/> reads).
		/// </summary>
		public void AddImage(string name, string fileName)
		{
			using (var stream = new ResourceFileInfo(fileName).OpenStream())
			{
				_entries.Add(name, new LoadedBitmapAtlasEntry(new Bitmap(stream)));
			}
		}

		/// <summary>
		/// Adds a bitmap; the caller keeps it alive until the atlas has made its texture.
		/// </summary>
		public void AddImage(string name, Bitmap bitmap)
		{
			_entries.Add(name, new BitmapAtlasEntry(bitmap));
		}

		/// <summary>
		/// Packs the images in rows, tallest first, into the narrowest power-of-two width that keeps
		/// the texture about square, and makes the texture with a named sprite for each image. The
		/// atlas is empty afterwards.
		/// </summary>
		/// <param name="format">Pixel format of the texture.</param>
		/// <param name="borderSize">Gap left around each image.</param>
		public Texture ToTexture(PixelFormat format, Size borderSize)
		{
			if (0 == _entries.Count) throw new InvalidOperationException("Atlas has no images to pack");

			var locations = new List<ImageFillLocation>();
			long area = 0;
			int widest = 0;
			foreach (var entry in _entries)
			{
				var location = new ImageFillLocation(entry.Key, entry.Value.ImageSize, borderSize);
				locations.Add(location);
				area += (long)location.Width * location.Height;
				widest = Math.Max(widest, location.Width);
			}
			locations.Sort();
			locations.Reverse();

			int width = 1;
			while (width < widest || (long)width * width < area) width <<= 1;

			int x = 0, y = 0, rowHeight = 0;
			foreach (var location in locations)
			{
				if (x + location.Width > width)
				{
					x = 0;
					y += rowHeight;
					rowHeight = 0;
				}
				location.Offset(x, y);
				x += location.Width;
				rowHeight = Math.Max(rowHeight, location.Height);
			}

			var texture = new Texture(width, Math.Max(1, y + rowHeight), format);
			foreach (var location in locations)
			{
				Rectangle image = location.ImageRegion;
				_entries[location.Name].LoadOnSurface(texture.Surface, image);
				texture.Sprites.Add(location.Name, Rect.FromBox(image.X, image.Y, image.Width, image.Height));
			}

			// The images the atlas loaded itself are released; the atlas starts empty again.
			foreach (var entry in _entries.Values)
			{
				var disposable = entry as IDisposable;
				if (null != disposable) disposable.Dispose();
			}
			_entries.Clear();
			return texture;
		}
	}
}
