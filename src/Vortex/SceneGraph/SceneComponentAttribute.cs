/*
 * Marker for a field or property that holds a scene component; it carries no data.
 */
using System;

namespace Vortex.SceneGraph
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, 
                     AllowMultiple = false)]
    public sealed class SceneComponentAttribute : Attribute
    {
    }
}
