/*
 * Marks a field or property as a reference to a scene element. The reference can name an element
 * id and is required unless Required is set false.
 */
using System;

namespace Vortex.SceneGraph {
    [AttributeUsage((AttributeTargets.Property | AttributeTargets.Field), AllowMultiple = false)]
    public sealed class ElementRefAttribute : Attribute {
        private string _elementId;
        private bool _required;
        public string ElementID { get { return _elementId; } private set { _elementId=value; } }
        public bool Required { get { return _required; } set { _required=value; } }
        /// <summary>
        /// Without an id, ElementID stays null; both constructors default Required to true.
        /// </summary>
        public ElementRefAttribute() { Required = true; }
        public ElementRefAttribute(string elementId) {
            ElementID = elementId;
            Required = true;
        }
    }
}
