using System;
using System.Collections.Generic;

namespace Vortex.SceneGraph.CSS
{
	/// <summary>
	/// States an element can be styled for; Undefined is the slot of rules without a state, and
	/// the values run from zero because style classes index their slots by them.
	/// </summary>
	public enum StyleState
	{
		Undefined = 0,
		Default,
		Hovered,
		Pressed,
		Focused,
		Disabled
	}

	/// <summary>
	/// Names a registered style property; its index and value type come from the style sheet's
	/// registry.
	/// </summary>
	public sealed class StyleKey
	{
		private readonly string _name;
		private int _index = -1;

		public StyleKey(string name)
		{
			if (null == name) throw new ArgumentNullException("name");
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the registration index of the property.
		/// </summary>
		/// <exception cref="StyleSheetException">No property of this name is registered.</exception>
		public int Index
		{
			get
			{
				if (_index < 0) _index = StyleSheet.IndexOf(_name);
				return _index;
			}
		}

		/// <summary>
		/// Gets the type of the property's values.
		/// </summary>
		public Type Type
		{
			get { return StyleSheet.GetPropertyInfo(Index).ValueType; }
		}
	}

	/// <summary>
	/// A style property's value with the importance it wins by when value sets are merged.
	/// </summary>
	public struct StyleValue
	{
		private readonly object _value;
		private readonly uint _importance;

		public StyleValue(object value, uint importance)
		{
			_value = value;
			_importance = importance;
		}

		public object Value
		{
			get { return _value; }
		}

		public uint Importance
		{
			get { return _importance; }
		}
	}

	/// <summary>
	/// Something a style sheet styles: its type name, id, classes and current states choose the
	/// rules that apply to it.
	/// </summary>
	public interface IStyledElement
	{
		string Id { get; }

		/// <summary>Class names separated by spaces.</summary>
		string Class { get; }

		StyleSheet StyleSheet { get; }

		IEnumerable<StyleState> GetElementStates();
	}

	/// <summary>
	/// Turns the text of a property value into a value of the property's type.
	/// </summary>
	public interface IPropertyResolver
	{
		object ResolveProperty(string propertyName, Type propertyType, string value);
	}
}
