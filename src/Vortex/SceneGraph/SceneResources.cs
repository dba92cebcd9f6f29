/*
 * Gives a scene one lookup over two resource bundles: a shared one and one of its own. Both are
 * loaded in the constructor, and either may stay null if loading fails. Lookups try the scene
 * bundle before the shared one, so a scene id hides a shared id. Dispose releases both bundles.
 */
using System;
using Vortex.Drawing;
using Vortex.SceneGraph.Effects;
using Vortex.Resources;
using Vortex.IO;
using Vortex.Debugging;
using Vortex.SceneGraph.CSS;

namespace Vortex.SceneGraph
{
    public class SceneResources : IResourceCollection, IDisposable
    {
        ResourceCollection _sharedBundle;
        ResourceCollection _sceneBundle;
        BaseScene _scene;

        public SceneResources(BaseScene scene)
        {
            if (null == scene)
                throw new ArgumentNullException("scene");

            _scene = scene;

            ResourceCollection.TryLoad("{common}\\resources.xml", out _sharedBundle);

            // Doubled braces are literal, so a scene named Menu loads
            // "{scenes}\Menu\Menu.resources.xml". Only this file's absence is logged; the shared
            // file's is not.
            if (!ResourceCollection.TryLoad(String.Format("{{scenes}}\\{0}\\{0}.resources.xml", scene.Name), out _sceneBundle))
            {
                Log.Warning("Scene '{0}' has no resources definition file", scene.Name);
            }
        }

        public ResourceCollection SharedBundle { get { return _sharedBundle; } }
        public ResourceCollection SceneBundle { get { return _sceneBundle; } }

        public T Get<T>(string resourceId)
        {
            T result;
            if (!TryGet<T>(resourceId, out result))
            {
                // Thrown only when neither bundle holds the id for type T.
                throw new ResourceException(
                    "Scene '{0}' has no resource of type '{1}' and id = '{2}'",
                    _scene.Name,
                    typeof(T),
                    resourceId
                    );
            }
            return result;
        }

        public bool TryGet<T>(string resourceId, out T resource)
        {
            if (null != _sceneBundle)
            {
                if (_sceneBundle.TryGet(resourceId, out resource))
                    return true;
            }

            if (null != _sharedBundle)
            {
                if (_sharedBundle.TryGet(resourceId, out resource))
                    return true;
            }

            // On a miss, the out value is reset to the type's default.
            resource = default(T);
            return false;
        }

        public void Dispose()
        {
            if (null != _sharedBundle)
                _sharedBundle.Dispose();
            if (null != _sceneBundle)
                _sceneBundle.Dispose();
        }
    }

}
