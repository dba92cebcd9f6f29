using System.Collections.Generic;

namespace Vortex.Drawing
{
	/// <summary>
	/// Something that gives a sprite: a sprite itself, a texture, a grid cell.
	/// </summary>
	public interface ISpriteSource
	{
		Sprite ToSprite();
	}

	/// <summary>
	/// Something drawn as one sprite with its own place, size, angle and colour.
	/// </summary>
	public interface ISpriteEntity
	{
		void QueryParameters(out Vector2 origin, out Vector2 size, out float angle, out ColorU color, out Sprite sprite);
	}

	/// <summary>
	/// A read-only, indexed collection of sprites.
	/// </summary>
	public interface ISpriteCollection : IEnumerable<Sprite>
	{
		int Count { get; }

		Sprite this[int index] { get; }
	}

	/// <summary>
	/// An editable list of sprites.
	/// </summary>
	public interface ISpriteList : IList<Sprite>
	{
	}
}
