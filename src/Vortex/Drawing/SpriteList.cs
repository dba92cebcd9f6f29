/*
 * A List of Sprite that also implements ISpriteList, passing List's constructors straight through.
 */
using System.Collections;
using System.Collections.Generic;

namespace Vortex.Drawing
{
	public class SpriteList : List<Sprite>, ISpriteList
	{
		public SpriteList() : base()
		{
		}
		public SpriteList( IEnumerable<Sprite> collection ) : base( collection )
		{
		}
		public SpriteList( int capacity ) : base( capacity )
		{
		}
	}
}
