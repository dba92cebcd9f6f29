using System;
using System.Xml.Serialization;

namespace Vortex.SceneGraph.CSS
{
    /// <summary>
    /// Associative collection of style values.
    /// </summary>
    public class StyleValueSet
    {
        /// <summary>
        /// One slot per style property, indexed by StyleKey.Index. Every new set starts filled with
        /// the defaults from StyleSheet.
        /// </summary>
        protected StyleValue[] _values = StyleSheet.CreateDefaultValueArray();

        /// <summary>
        /// Creates new instance of StyleValueSet class.
        /// </summary>
        public StyleValueSet()
        { }

        /// <summary>
        /// Creates new instance of StyleValueSet class by copying data from source.
        /// </summary>
        /// <param name="source">Source value set.</param>
        public StyleValueSet(StyleValueSet source)
        {
            if (source == null) throw new ArgumentNullException("source");

            // The copy gets its own array, so assigning a slot in either set later does not change
            // the other.
            _values = (StyleValue[])source._values.Clone();
        }

        /// <summary>
        /// Gets or sets value of style property specified.
        /// </summary>
        /// <param name="property">Style property key.</param>
        /// <returns>Value of the specified style property.</returns>
        public StyleValue this[StyleKey property]
        {
            get 
            {
                if (null == property) throw new System.ArgumentNullException("property");
                // No range check is made here, because the index comes from the key itself.
                return _values[property.Index];
            }
            set 
            {
                if (null == property) throw new System.ArgumentNullException("property");
                _values[property.Index] = value;
            }
        }

        /// <summary>
        /// Gets or sets value of style property specified.
        /// </summary>
        /// <param name="propertyIndex">Index of style property.</param>
        /// <returns>Value of the specified style property.</returns>
        public StyleValue this[int propertyIndex]
        {
            get 
            {
                // Raw indices must lie in 0..PropertyCount-1.
                if (propertyIndex < 0 || propertyIndex >= StyleSheet.PropertyCount) throw new System.ArgumentOutOfRangeException("propertyIndex");
                return _values[propertyIndex];
            }
            set 
            {
                if (propertyIndex < 0 || propertyIndex >= StyleSheet.PropertyCount) throw new System.ArgumentOutOfRangeException("propertyIndex");
                _values[propertyIndex] = value;
            }
        }

        /// <summary>
        /// Clears value set and resets values to defaults.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < _values.Length; i++)
            {
                // Defaults are reset with importance 0, so any merged value with importance above
                // 0 replaces them.
                _values[i] = new StyleValue(StyleSheet.GetPropertyInfo(i).DefaultValue, 0);
            }
        }

        /// <summary>
        /// Merges the given source value set. 
        /// Values with greater importance supersedes ones with smaller importance.
        /// </summary>
        /// <param name="source">Source value set.</param>
        public void Merge(StyleValueSet source)
        {
            if (null == source) throw new ArgumentNullException("source");

            StyleValue[] sourceValues = source._values;

            for (int i = 0; i < _values.Length; i++)
            {
                // The comparison is strictly greater, so on equal importance the existing value
                // stays. For example, existing importance 1 is kept against a source of 1 and
                // replaced by a source of 2.
                if (sourceValues[i].Importance > _values[i].Importance)
                {
                    _values[i] = sourceValues[i];
                }
            }
        }

        /// <summary>
        /// Copies values of source to this set.
        /// </summary>
        /// <param name="source">Source value set.</param>
        public void Copy(StyleValueSet source)
        {
            if (null == source) throw new ArgumentNullException("source");

            // Unlike Merge, this overwrites every slot whatever its importance. The length is
            // taken from this set.
            Array.Copy(source._values, _values, _values.Length);
        }
    }
}
