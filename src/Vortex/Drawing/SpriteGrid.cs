/*
 * Cuts one sprite's region into an equal grid of sub-sprites on the same texture, and serves them
 * by cell, by flat index or by enumeration. The constructor fills a single flat array row by row.
 * The two-index indexer, the flat indexer, IndexOf and both enumerators all read that same array
 * in that order.
 */
using System;
using System.Collections.Generic;

namespace Vortex.Drawing
{
	/// <summary>
	/// Represents a sprite grid.
	/// </summary>
	public class SpriteGrid : ISpriteCollection
	{
		Sprite _originalSprite;
		Sprite[] _sprites;

		public SpriteGrid(Sprite sourceSprite, int gridWidth, int gridHeight)
		{
			if (null == sourceSprite)
				throw new ArgumentNullException("sourceSprite");

			if (gridWidth < 1)
				throw new ArgumentException("Grid width should be greater then 0 ", "gridWidth");

			if (gridHeight < 1)
				throw new ArgumentException("Grid height should be greater then 0 ", "gridHeight");

			_originalSprite = sourceSprite;
			_width = gridWidth;
			_height = gridHeight;
			_sprites = new Sprite[gridWidth * gridHeight];

			Rect region = _originalSprite.Region;
			// Cell size is the region size divided per axis. For example, a 64x32 region in a 4x2
			// grid gives 16x16 cells, and cell (1, 1) starts at Left+16, Top+16 and is stored in
			// slot 1 * 4 + 1 = 5.
			Vector2 spriteSize = region.Size / new Vector2(gridWidth, gridHeight);

			for (uint ix = 0; ix < gridWidth; ++ix)
			{
				float x = region.Left + ix * spriteSize.X;
				for (uint iy = 0; iy < gridHeight; ++iy)
				{
					float y = region.Top + iy * spriteSize.Y;
					_sprites[iy * gridWidth + ix] = new Sprite(_originalSprite.Texture, Rect.FromBox(x, y, spriteSize.X, spriteSize.Y));
				}
			}
		}
		int _width;
		int _height;

		public int Width { get { return _width; } }
		public int Height { get { return _height; } }
		public Sprite OriginalSprite { get { return _originalSprite; } }
		public Sprite this[int x, int y]
		{
			get
			{
				// This uses the same row-major layout as the constructor, so x + y * _width
				// addresses cell (x, y). A column past the width throws here rather than wrapping
				// into the next row.
				if (x >= 0 && y >= 0 && x < _width && y < _height)
				{
					return _sprites[x + y * _width];
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format(
						"Indices {0}x{1} are out of bounds for sprite grid with size {2}x{3}",
						x, y, _width, _height)
						);
				}
			}
		}
		
		public int Count
		{
			get { return _sprites.Length; }
		}

		public Sprite this[int index]
		{
			get { return _sprites[index]; }
		}

		public int IndexOf(Sprite sprite)
		{
			for (int i = 0; i < _sprites.Length; ++i)
			{
				// Matches by reference, so a separate Sprite with equal contents still gives -1.
				if (object.ReferenceEquals(sprite, _sprites[i]))
				{
					return i;
				}
			}
			return -1;
		}

		public IEnumerator<Sprite> GetEnumerator()
		{
			foreach (Sprite sprite in _sprites)
			{
				yield return sprite;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _sprites.GetEnumerator();
		}
	}
}
