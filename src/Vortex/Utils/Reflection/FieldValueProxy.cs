using System;
using System.Reflection;

namespace Vortex.Utils.Reflection
{
    /// <summary>
    /// Proxy for fields of classes and structures.
    /// </summary>
    public class FieldValueProxy : AbstractValueProxy
    {
        FieldInfo _fieldInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldValueProxy"/> class.
        /// </summary>
        /// <param name="fieldInfo">The field info.</param>
        /// <param name="instance">The instance.</param>
        public FieldValueProxy(FieldInfo fieldInfo, object instance)
            : base(instance)
        {
            // Only the field is checked here; the instance is left to the base class. For a static
            // field, reflection ignores the instance.
            if (null == fieldInfo)
                throw new ArgumentNullException("fieldInfo");
            _fieldInfo = fieldInfo;
        }

        /// <summary>
        /// Gets name of the property.
        /// </summary>
        public override string Name
        {
            get
            {
                return _fieldInfo.Name;
            }
        }

        /// <summary>
        /// Gets type of the property.
        /// </summary>
        public override Type ValueType
        {
            get { return _fieldInfo.FieldType; }
        }

        /// <summary>
        /// Gets or sets the value of the wrapped property. This is a property reader and writer.
        /// </summary>
        public override object Value
        {
            get
            {
                // Reads the current value on each access and never caches it, so external changes
                // are seen.
                return _fieldInfo.GetValue(Instance);
            }
            set
            {
                // If Instance holds a boxed struct, this changes that box, not any variable it was
                // copied from. A value of the wrong type makes reflection throw.
                _fieldInfo.SetValue(Instance, value);
            }
        }
    }
}
