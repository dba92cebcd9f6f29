using System;
using System.Collections.Generic;

namespace Vortex.SceneGraph.CSS
{
	/// <summary>
	/// Cascade Style Sheet object that contains set of style classes organized by type or name.
	/// </summary>
	public class StyleSheet
	{
		/// <summary>
		/// Symbol to define all styled object classes that is allowed to apply style.
		/// </summary>
		public static readonly string ALL_SELECTOR = "*";

		/// <summary>
		/// Prefix that is used to define the style class selector for inidividual styled object.
		/// </summary>
		public static readonly string ID_PREFIX = "#";

		/// <summary>
		/// Combination separator symbol to define type-name (i.e. Button.blue).
		/// </summary>
		public static readonly string TYPE_CLASSNAME_SEPARATOR = ".";

		/// <summary>
		/// Array of characters that separate set of style classes.
		/// </summary>
		public static readonly char[] CLASSNAME_SEPARATOR = new char[]{' '};


		// Global store for style properties
		private static List<StylePropertyInfo> _propertyList = new List<StylePropertyInfo>();
		/// <summary>
		/// Name-to-info lookup, kept in step with _propertyList; both are static, so every
		/// stylesheet shares one property registry.
		/// </summary>
		private static Dictionary<string, StylePropertyInfo> _propertyMap = new Dictionary<string, StylePropertyInfo>();


		private Dictionary<string, StyleClass> _entityMap = new Dictionary<string, StyleClass>();
		private StyleClass _entity_All; // use reference to '*' always in style application

		// Property resolver is responsible to resolve particular type of style value based on style
		// property string value from CSS file.
		private IPropertyResolver _propertyResolver;

		/// <summary>
		/// Creates the instance of stylesheet and assigns property resolver that should be responsible
		/// for converting stype value from the string.
		/// </summary>
		/// <param name="propertyResolver">Style property resolver.</param>
		public StyleSheet(IPropertyResolver propertyResolver)
		{
			_propertyResolver = propertyResolver;
		}

		/// <summary>
		/// Resolves style value from string value of the property using property resovler assigned to the stylesheet.
		/// </summary>
		/// <param name="property">The key of the style property.</param>
		/// <param name="value">Text representation of the style value.</param>
		/// <returns>Instance of the reolved style value.</returns>
		public object ResolveValue(StyleKey property, string value)
		{
			if (null == value) throw new ArgumentNullException("value");

			StylePropertyInfo info = GetPropertyInfo(property);
			// The resolver gets the registered name and value type, so a single resolver can
			// convert values for any property.
			return _propertyResolver.ResolveProperty(info.Name, info.ValueType, value);
		}

		/// <summary>
		/// Registers new style property and returns its unique key. Should be invoked before first StyleValueSet is created.
		/// </summary>
		/// <typeparam name="T">Type of the style value.</typeparam>
		/// <param name="propertyName">Identifier of the style property.</param>
		/// <param name="defaultValue">Default value of the style property.</param>
		/// <returns>Unique key of the style property.</returns>
		public static StyleKey RegisterProperty<T>(string propertyName, T defaultValue)
		{
			if (string.IsNullOrEmpty(propertyName)) throw new ArgumentException("Property name can't be null or empty", "propertyName");
			// Registration is closed once CreateDefaultValueArray has built the shared defaults,
			// because that array's length is fixed at the property count of that moment; a later
			// property would have no slot in existing value sets.
			if (null != _defaultValueArray) throw new StyleSheetException("StyleSheet can't register property '{0}' because register call is invoked after the first style value collection created. All of properties should be registered before first style will be created.", propertyName);
			if (_propertyMap.ContainsKey(propertyName)) throw new StyleSheetException("Property {0} is going to be registered second time", propertyName);

			// index of the property will be equals to the property registration order.
			int index = _propertyList.Count;

			StylePropertyInfo info = new StylePropertyInfo(index, propertyName, typeof(T), defaultValue);
			_propertyList.Add(info);

			_propertyMap.Add(propertyName, info);

			return new StyleKey(propertyName);
		}

		/// <summary>
		/// Gets the count of registered style properties.
		/// </summary>
		public static int PropertyCount
		{
			get { return _propertyList.Count; }
		}

		/// <summary>
		/// Gets the index of the property by property name.
		/// </summary>
		/// <param name="propertyName">Name of the style property.</param>
		/// <returns>Index of the property.</returns>
		/// <exception cref="StyleSheetException">If property is not registered.</exception>
		public static int IndexOf(string propertyName)
		{
			if (null == propertyName) throw new ArgumentNullException("propertyName");
			StylePropertyInfo info;
			if (_propertyMap.TryGetValue(propertyName, out info))
			{
				return info.Index;
			}
			else
			{
				throw new StyleSheetException("Style property '{0}' is not registered and can't be resolved", propertyName);
			}
		}

		/// <summary>
		/// Gets the info of style property by its index.
		/// </summary>
		/// <param name="propertyIndex">Zero based index of the style property</param>
		/// <returns>Instance of style property info.</returns>
		public static StylePropertyInfo GetPropertyInfo(int propertyIndex)
		{
			// Throws ArgumentOutOfRangeException when the index is negative or not below
			// PropertyCount.
			return _propertyList[propertyIndex];
		}

		/// <summary>
		/// Gets the info of style property by its.key
		/// </summary>
		/// <param name="property">The key of the style property.</param>
		/// <returns>Instance of style property info.</returns>
		public static StylePropertyInfo GetPropertyInfo(StyleKey property)
		{
			if (null == property) throw new ArgumentNullException("property");
			return GetPropertyInfo(property.Index);
		}

		/// <summary>
		/// Gets the style entity by selector if such style class is defined (otherwise - null).
		/// </summary>
		/// <param name="entitySelector">Selector of the style entity.</param>
		/// <returns>Instance of the style entity that corresponds by selector.</returns>
		public StyleClass this[string entitySelector]
		{
			get
			{
				StyleClass styleEntity;
				if (TryGetEntity(entitySelector, out styleEntity))
				{
					return styleEntity;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the style entity by selector if such style class is defined (otherwise - null).
		/// </summary>
		/// <param name="entitySelector">Selector of the style entity.</param>
		/// <param name="styleEntity">Instance of the style entity that corresponds by selector.</param>
		/// <returns>True if style entity is found - otherwise false.</returns>
		public bool TryGetEntity(string entitySelector, out StyleClass styleEntity)
		{
			if (null == entitySelector) throw new ArgumentNullException("entitySelector");
			return _entityMap.TryGetValue(entitySelector, out styleEntity);
		}

		/// <summary>
		/// Checks the style class is defined in the stylesheet or not.
		/// </summary>
		/// <param name="entitySelector">Selector of the style entity.</param>
		/// <returns>True if style entity is found - otherwise false.</returns>
		public bool ContainsEntity(string entitySelector)
		{
			if (null == entitySelector) throw new ArgumentNullException("entitySelector");
			return _entityMap.ContainsKey(entitySelector);
		}

		private StyleClass CreateEntity(string entitySelector)
		{
			if (null == entitySelector) throw new ArgumentNullException("entitySelector");

			StyleClass styleEntity = new StyleClass(this, entitySelector);
			// Dictionary.Add throws on a duplicate selector; GetOrCreateEntity calls this only
			// after a failed lookup.
			_entityMap.Add(entitySelector, styleEntity);

			// The '*' class is cached here so that GetElementEntities can yield it without a
			// dictionary lookup.
			if (entitySelector == ALL_SELECTOR)
			{
				_entity_All = styleEntity;
			}

			return styleEntity;
		}

		/// <summary>
		/// Gets the instance of style class by entity selector name or creates such style class if
		/// stylesheet doesn't contains style class with reuqired name.
		/// </summary>
		/// <param name="entitySelector">Selector of the style entity.</param>
		/// <returns>Instance of the style class.</returns>
		public StyleClass GetOrCreateEntity(string entitySelector)
		{
			StyleClass styleEntity;
			if (TryGetEntity(entitySelector, out styleEntity))
			{
				return styleEntity;
			}
			else
			{
				return CreateEntity(entitySelector);
			}
		}

		/// <summary>
		/// Uses CSS parser to parse CSS file specified by its file name.
		/// </summary>
		/// <param name="fileName">Name of the CSS file in the source tree.</param>
		public void ParseCSSFile(string fileName)
		{
			if (null == fileName) throw new ArgumentNullException("fileName");
			using (Debugging.Log.TraceUp("Parsing CSS file '{0}'", fileName))
			{
				IO.ResourceFileInfo fileInfo = new IO.ResourceFileInfo(fileName);
				// The file is read through the resource layer, so fileName is a resource path, and
				// relative paths are not resolved against the working directory.
				ParseCSS(fileInfo.GetContentAsText());
			}
		}

		/// <summary>
		/// Uses CSS parser to parse fragment from the string.
		/// </summary>
		/// <param name="cssText">Text of the the CSS fragment.</param>
		public void ParseCSS(string cssText)
		{
			if (null == cssText) throw new ArgumentNullException("cssText");
			Debugging.Log.Trace("Parsing CSS fragment");
			Debugging.Log.Details("{0}", cssText);

			// A new parser is made for every fragment; the classes it defines are added to this
			// sheet's shared map, so repeated parses add to the existing classes or merge into
			// them.
			CssParser cssParser = new CssParser(this);
			cssParser.Parse(cssText);
		}

		/// <summary>
		/// Enumerates the style sets that are applied to styledElement.
		/// </summary>
		/// <param name="styledElement">Element that can be styled by stylesheet.</param>
		/// <returns>Enumerations of style sets that is applied to styledElement.</returns>
		public IEnumerable<StyleValueSet> GetElementStyles(IStyledElement styledElement)
		{
			foreach (StyleClass cl in GetElementEntities(styledElement))
			{
				// Within each class the stateless set comes first and the state-specific sets
				// follow in the order the element reports its states, so later sets can override
				// earlier ones when they are applied in sequence.
				StyleValueSet set = cl[StyleState.Undefined];
				if (null != set)
				{
					yield return set;
				}

				foreach (StyleState state in styledElement.GetElementStates())
				{
					set = cl[state];
					if (null != set)
					{
						yield return set;
					}
				}
			}
		}

		/// <summary>
		/// Enumerates style classes that are applied to styledElement.
		/// </summary>
		/// <param name="styledElement">Element that can be styled by stylesheet.</param>
		/// <returns>Enumeration of style classes that is applied to styledElement.</returns>
		private IEnumerable<StyleClass> GetElementEntities(IStyledElement styledElement)
		{
			// The order of classes is the cascade order: '*' first, then the type name, then
			// '#id', then '.class' and 'Type.class' for each class name, so the more specific
			// selectors come later.
			if (null != _entity_All)
			{
				yield return _entity_All;
			}

			// Default styles (name of the object class)
			string statedElementType = styledElement.GetType().Name;
			StyleClass el;
			if (TryGetEntity(statedElementType, out el))
			{
				yield return el;
			}

			// Element styles
			string elementId = styledElement.Id;
			if (!string.IsNullOrEmpty(elementId))
			{
				if (TryGetEntity(ID_PREFIX + elementId, out el))
				{
					yield return el;
				}
			}

			// Class selectors
			string className = styledElement.Class;
			if (!string.IsNullOrEmpty(className))
			{
				// Repeated spaces give no empty names. For a Button with Class "blue big", the
				// selectors tried are ".blue", "Button.blue", ".big" and "Button.big".
				string[] classNameArray = className.Split(CLASSNAME_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < classNameArray.Length; i++ )
				{
					string comboClassName = classNameArray[i];

					// Class override
					string elementNameData = TYPE_CLASSNAME_SEPARATOR + comboClassName;
					if (TryGetEntity(elementNameData, out el))
					{
						yield return el;
					}

					if (TryGetEntity(statedElementType + elementNameData, out el))
					{
						yield return el;
					}
				}
			}
		}

		internal static StyleValue[] CreateDefaultValueArray()
		{
			if (null == _defaultValueArray)
			{
				// Create default values
				_defaultValueArray = new StyleValue[_propertyList.Count];
				for (int i = 0; i < _defaultValueArray.Length; i++)
				{
					// Value is not actual - just a default
					_defaultValueArray[i] = new StyleValue(_propertyList[i].DefaultValue, 0);
				}
			}
			// Each caller gets its own shallow copy, so writing into one value set's array never
			// alters the shared defaults or another set's array.
			return (StyleValue[])_defaultValueArray.Clone();
		}

		// Just for asserts
		internal static bool CheckPropertyIndex(int index)
		{
			return index >= 0 && index < _propertyList.Count;
		}

		private static StyleValue[] _defaultValueArray;
	}
}
