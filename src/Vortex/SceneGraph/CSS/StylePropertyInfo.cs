using System;

namespace Vortex.SceneGraph.CSS
{
	/// <summary>
	/// Used for style property registration in the stylesheets. 
	/// </summary>
	public class StylePropertyInfo
	{
		/// <summary>
		/// Index must equal the property's position in the global registry, because other code uses
		/// it to address the default value array.
		/// </summary>
		public StylePropertyInfo(int index, string name, Type valueType, object defaultValue)
		{
			Index = index;
			Name = name;
			ValueType = valueType;
			DefaultValue = defaultValue;
		}

		/// <summary>
		/// Zero based index of the property (equals to the registration order).
		/// </summary>
		public int Index { get; private set; }

		/// <summary>
		/// Name of the style property.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Type of the value.
		/// </summary>
		public Type ValueType { get; private set; }

		/// <summary>
		/// Default value.
		/// </summary>
		public object DefaultValue { get; private set; }
	}
}
