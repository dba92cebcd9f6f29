/*
 * Marks a field or property as a reference to a resource. The reference can name a resource id and
 * is required by default; Required can be set false.
 */
using System;

namespace Vortex.SceneGraph
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ResourceRefAttribute : Attribute 
    {
        private string _resourceId;
        private bool _required;
        public string ResourceID { get { return _resourceId; } private set { _resourceId=value; } }
        public bool Required { get { return _required; } set { _required=value; } }

        /// <summary>
        /// Leaves ResourceID null; both constructors set Required to true, so optional references
        /// must set it explicitly.
        /// </summary>
        public ResourceRefAttribute()
        {
            Required = true;
        }

        public ResourceRefAttribute(string resourceId)
        {
            ResourceID = resourceId;
            Required = true;
        }
    }
}
