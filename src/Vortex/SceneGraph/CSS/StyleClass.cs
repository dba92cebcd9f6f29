using System;

namespace Vortex.SceneGraph.CSS
{
    /// <summary>
    /// Represents the CSS-like style entity.
    /// </summary>
    public class StyleClass
    {
        /// <summary>
        /// Cached count of StyleState values. Zero means it has not been computed yet.
        /// </summary>
        static int _styleStateCount;
        StyleSheet _styleSheet;
        StyleValueSet[] _styles;
        string _selector;

        /// <summary>
        /// Returns the number of style widget states.
        /// </summary>
        public static int StyleStateCount
        {
            get
            {
                if (_styleStateCount == 0)
                {
                    _styleStateCount = Enum.GetValues(typeof(StyleState)).Length;
                }
                return _styleStateCount;
            }
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="StyleClass"/>.
        /// </summary>
        /// <param name="styleSheet">Parent stylesheet.</param>
        /// <param name="selector">StyleClass selector value.</param>
        public StyleClass(StyleSheet styleSheet, string selector)
        {
            if (null == styleSheet)
                throw new ArgumentNullException("styleSheet");
            if (null == selector)
                throw new ArgumentNullException("selector");

            _styleSheet = styleSheet;
            _selector = selector;
            // There is one slot per state, indexed by the state's integer value, so StyleState
            // values must run contiguously from zero. Slots stay null until
            // GetOrCreateStateValueSet fills them.
            _styles = new StyleValueSet[StyleClass.StyleStateCount];
        }

        /// <summary>
        /// Returns a widget state style style sheet entry.
        /// </summary>
        /// <param name="state">Requested state sub-style.</param>
        /// <returns></returns>
        public StyleValueSet this[StyleState state]
        {
            // Returns null for a state whose value set was never created.
            get { return _styles[(int)state]; }
        }

        /// <summary>
        /// Returns state valueset or creates new one if state valueset is null.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public StyleValueSet GetOrCreateStateValueSet(StyleState state)
        {
            StyleValueSet set = _styles[(int)state];
            if (null == set)
            {
                _styles[(int)state] = set = new StyleValueSet();
            }
            return set;
        }

        /// <summary>
        /// Completely copies and resets the style attributes from another widget style entity.
        /// </summary>
        /// <param name="styleEntity">
        /// Source <see cref="StyleClass"/> for copying.
        /// </param>
        public void Inherit(StyleClass styleEntity)
        {
            if (null == styleEntity)
                throw new ArgumentNullException("styleEntity");

            // A state slot ends up as the source's: empty where the source has none, else a copy
            // of its values.
            for (int i = 0; i < _styles.Length; ++i)
            {
                if (null == styleEntity._styles[i])
                    _styles[i] = null;
                else
                    GetOrCreateStateValueSet((StyleState)i).Copy(styleEntity._styles[i]);
            }
        }

        /// <summary>
        /// Merges the style attributes from another widget style entity.
        /// </summary>
        /// <param name="styleEntity">
        /// Source <see cref="StyleClass"/> for merging.
        /// </param>
        public void Merge(StyleClass styleEntity)
        {
            if (null == styleEntity)
                throw new ArgumentNullException("styleEntity");

            // Unlike Inherit, this combines with the existing values rather than replacing them.
            // A state the source has no values for is left as it is.
            for (int i = 0; i < _styles.Length; ++i)
            {
                if (null != styleEntity._styles[i])
                    GetOrCreateStateValueSet((StyleState)i).Merge(styleEntity._styles[i]);
            }
        }
    }

}
