using System.Collections;
using System.Collections.Generic;

namespace Vortex.SceneGraph
{
	/// <summary>
	/// Collection of scene graph elements. This implementation is
	/// almost complitely base on List[T] then you can use all List[T] methods
	/// for working with element collections.
	/// 
	/// PF: Can have some performance issue.
	/// </summary>
	public class ElementCollection< T > : List< T > 
		where T : Element
	{
		/// <summary>
		/// Derives from List&lt;T&gt;, so all List&lt;T&gt; members work on element collections.
		/// </summary>
		public ElementCollection()
            : base()
		{
		}
		public ElementCollection( IEnumerable< T > enumeration )
            : base( enumeration )
		{
		}
	}
}
