using System;

namespace Vortex.Resources
{
	/// <summary>
	/// This attribute marks field or property as a field which contains a reference to 
	/// a resource created by ResourceCollection. This attribute does not affect anything by default,
	/// but can be used by third part management tools.
	/// 
	/// Vortex also provides resource reference registration and tracing tools, which use 
	/// this information to provide resource update mechanism. 
	/// </summary>
	[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property )]
	public class ResourceRefAttribute : Attribute
	{
		/// <summary>
		/// Null when the parameterless constructor is used; the property name is then meant to
		/// serve as the id.
		/// </summary>
		private String _resourceId;

		public String ResourceId
		{
			get
			{
				return _resourceId;
			}
		}

		/// <summary>
		/// Marks decorated  field or property as a reference to resource with its id equal to field\property name
		/// </summary>
		public ResourceRefAttribute()
		{
		}
		/// <summary>
		/// Marks decorated field or property as a reference to a resource with given id
		/// </summary>
		/// <param name="resourceId"></param>
		public ResourceRefAttribute( String resourceId )
		{
			_resourceId = resourceId;
		}
	}
}
