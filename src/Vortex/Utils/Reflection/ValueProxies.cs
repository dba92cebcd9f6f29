using System;
using System.Reflection;

namespace Vortex.Utils.Reflection
{
	/// <summary>
	/// A named, typed value of an object that can be read and written: a field or a property.
	/// </summary>
	public interface IValueProxy
	{
		string Name { get; }

		Type ValueType { get; }

		object Value { get; set; }
	}

	/// <summary>
	/// Base of the value proxies: keeps the object whose value is reached.
	/// </summary>
	public abstract class AbstractValueProxy : IValueProxy
	{
		private readonly object _instance;

		protected AbstractValueProxy(object instance)
		{
			_instance = instance;
		}

		public object Instance
		{
			get { return _instance; }
		}

		public abstract string Name { get; }

		public abstract Type ValueType { get; }

		public abstract object Value { get; set; }
	}

	/// <summary>
	/// The value of a property of an object.
	/// </summary>
	public class PropertyValueProxy : AbstractValueProxy
	{
		private readonly PropertyInfo _propertyInfo;

		public PropertyValueProxy(PropertyInfo propertyInfo, object instance)
			: base(instance)
		{
			if (null == propertyInfo) throw new ArgumentNullException("propertyInfo");
			_propertyInfo = propertyInfo;
		}

		public override string Name
		{
			get { return _propertyInfo.Name; }
		}

		public override Type ValueType
		{
			get { return _propertyInfo.PropertyType; }
		}

		public override object Value
		{
			get { return _propertyInfo.GetValue(Instance, null); }
			set { _propertyInfo.SetValue(Instance, value, null); }
		}
	}
}
