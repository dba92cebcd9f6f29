using System;
using System.Globalization;
using System.Reflection;
using Vortex.Drawing;
using Vortex.SceneGraph.CSS;

namespace Vortex.SceneGraph
{
	/// <summary>
	/// Turns the text of a CSS or layout value into a value of the property's type: text, numbers
	/// and flags; vectors, rects and colours in <see cref="StringValueConverter"/>'s forms; a preset
	/// that the type names as a static member (Blending.Normal, SpriteFont.Default,
	/// GameCursor.Blank); or a resource of the scene by id (sprites, fonts, cursors). "none" is
	/// no value.
	/// </summary>
	public class ScenePropertyResolver : IPropertyResolver
	{
		private const string NONE = "none";

		private readonly BaseScene _scene;

		public ScenePropertyResolver(BaseScene scene)
		{
			if (null == scene) throw new ArgumentNullException("scene");
			_scene = scene;
		}

		public object ResolveProperty(string propertyName, Type propertyType, string value)
		{
			if (null == value) throw new ArgumentNullException("value");
			value = value.Trim();

			if (propertyType == typeof(string)) return value;
			if (propertyType.IsEnum) return Enum.Parse(propertyType, value, true);
			if (propertyType.IsPrimitive) return Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture);
			if (propertyType == typeof(Vector2)) return StringValueConverter.GetVector2(value);
			if (propertyType == typeof(Vector3)) return StringValueConverter.GetVector3(value);
			if (propertyType == typeof(Rect)) return StringValueConverter.GetRect(value);
			if (propertyType == typeof(ColorU)) return StringValueConverter.GetColorU(value);
			if (!propertyType.IsValueType && value == NONE) return null;

			// A preset the type keeps as a static member of its own type.
			const BindingFlags PRESET_FLAGS = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
			FieldInfo presetField = propertyType.GetField(value, PRESET_FLAGS);
			if (null != presetField && propertyType.IsAssignableFrom(presetField.FieldType)) return presetField.GetValue(null);
			PropertyInfo presetProperty = propertyType.GetProperty(value, PRESET_FLAGS);
			if (null != presetProperty && propertyType.IsAssignableFrom(presetProperty.PropertyType)) return presetProperty.GetValue(null, null);

			// A resource of the scene.
			object resource;
			if (null != _scene.Resources && _scene.Resources.TryGet(value, out resource) && propertyType.IsInstanceOfType(resource))
			{
				return resource;
			}
			throw new SceneGraphException(string.Format("Unable to resolve value '{0}' of property '{1}' into {2}", value, propertyName, propertyType.Name));
		}
	}
}
