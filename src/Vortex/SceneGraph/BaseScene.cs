using System;
using System.Linq;
using System.Reflection;
using Vortex.Drawing;
using Vortex.Debugging;
using Vortex.Utils;
using Vortex.Resources;
using Vortex.IO;
using Vortex.Utils.Reflection;
using Vortex.SceneGraph.CSS;


namespace Vortex.SceneGraph
{
	/// <summary>
	/// A scene is a root of all graphical elements.
	/// </summary>
	public class BaseScene : Element, IDisposable
	{
		private string _name;
		private string _baseDir;
		private SceneResources _resources;
		private ScenePropertyResolver _propertyResolver;
		private StyleSheet _styleSheet;
		private TimeLine _timeLine = new TimeLine();

		/// <summary>
		/// Constructor - creates a new scene named after its type. 
		/// </summary>
		protected BaseScene()
		{
			// Runs the whole load sequence from the base constructor, so the BeforeLoad and Load
			// overrides execute before any derived constructor body has run.
			InitializeScene(MakeSceneName());
		}

		/// <summary>
		/// Invoked when scene is actived.
		/// </summary>
		protected internal virtual void Activate()
		{
		}

		/// <summary>
		/// Invoked when scene is deactivated.
		/// </summary>
		protected internal virtual void Deactivate()
		{
		}

		/// <summary>
		/// Invoked before scene resources are loaded.
		/// </summary>
		protected virtual void BeforeLoad()
		{
		}

		/// <summary>
		/// Loads scene resources.
		/// </summary>
		/// <param name="collection"></param>
		protected virtual void Load(IResourceCollection collection)
		{
		}

		/// <summary>
		/// Invokes when scene is unloaded.
		/// </summary>
		protected virtual void Unload()
		{
		}

		/// <summary>
		/// Gets scene name made (guessed) from the type name.
		/// </summary>
		/// <returns></returns>
		private string MakeSceneName()
		{
			// Strips every occurrence of "Scene" from the type name, e.g. MainMenuScene gives
			// MainMenu; the layout file path is built from this name.
			return this.GetType().Name.Replace("Scene", "");
		}

		/// <summary>
		/// Gets property resolver for layout/style sheets.
		/// </summary>
		/// <returns></returns>
		public IPropertyResolver GetPropertyResolver()
		{
			return _propertyResolver;
		}

		/// <summary>
		/// Gets the owning scene if any.
		/// </summary>
		public override BaseScene Scene
		{
			get { return this; }
		}

		private void InitializeScene(string sceneName)
		{
			if (null == sceneName) throw new ArgumentNullException("sceneName");

			// Defaults are set before BeforeLoad and the layout load, so either can override them.
			this.BackgroundColor = ColorU.Invisible;
			this.BackgroundSprite = null;
			this.BackgroundSpriteTint = ColorU.Blank;

			using (Log.ImportantUp("Initializing scene '{0}'", sceneName))
			{
				var t0 = PerfTime.Now;
				_name = sceneName;
				_baseDir = "{scenes}\\" + sceneName;

                // Resources, property resolver and style sheet are still null here, so overrides
                // must not use them.
                this.BeforeLoad();

				// Loads scene resources.
				_resources = new SceneResources(this);

				// Creates a property resolver.
				_propertyResolver = new ScenePropertyResolver(this);

                // Creates a style sheet.
                _styleSheet = new StyleSheet(_propertyResolver);

				// Loads layout information.
				ResourceFileInfo layoutResourceFile = new ResourceFileInfo(string.Format("{{scenes}}\\{0}\\{0}.layout.xml", this.Name));
				// The layout file is optional; without it the scene has no layout elements and any
				// Required element reference throws below.
				if (layoutResourceFile.Exists)
				{
					SceneLayoutLoader layoutLoader = new SceneLayoutLoader(this);
					layoutLoader.Load(layoutResourceFile.FileName);
				}
				// Resolves element and resource references.
				this.ResolveInstanceReferences(this, true);

                // Logs time information.
                var t1 = PerfTime.Now;
                var diff = t1 - t0;
                Log.Important("Scene init time: {0:F1} ms", diff.Milliseconds);

				// Loads scene.
				this.Load(this.Resources);
			}
		}

		/// <summary>
		/// Resolves all element and resource references in given instance.
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="recursive"></param>
		private void ResolveInstanceReferences(object instance, bool recursive)
		{
			// Private members declared in base classes are not returned for this instance type, so
			// their attributes are never seen.
			BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			Type elementRefAttributeType = typeof(ElementRefAttribute);
			Type resourceRefAttributeType = typeof(ResourceRefAttribute);
			Type sceneComponentAttributeType = typeof(SceneComponentAttribute);

			Type instanceType = instance.GetType();
			foreach (FieldInfo fieldInfo in instanceType.GetFields(bindingFlags))
			{
				object[] attrs;

				attrs = fieldInfo.GetCustomAttributes(elementRefAttributeType, false);
				if (attrs.Length > 0) ResolveElementReference(new FieldValueProxy(fieldInfo, instance), (ElementRefAttribute)attrs[0]);

				attrs = fieldInfo.GetCustomAttributes(resourceRefAttributeType, false);
				// A member carrying both attributes gets the element first, then the resource
				// overwrites it if one is found.
				if (attrs.Length > 0) ResolveResourceReference(new FieldValueProxy(fieldInfo, instance), (ResourceRefAttribute)attrs[0]);

				if (recursive)
				{
					// Nested component objects are wired against this scene's elements and
					// resources; null members are skipped.
					attrs = fieldInfo.GetCustomAttributes(sceneComponentAttributeType, false);
					if (attrs.Length > 0)
					{
						object refValue = new FieldValueProxy(fieldInfo, instance).Value;
						if (null != refValue)
						{
							ResolveInstanceReferences(refValue, true);
						}
					}
				}
			}
			foreach (PropertyInfo propInfo in instanceType.GetProperties(bindingFlags))
			{
				object[] attrs;

				attrs = propInfo.GetCustomAttributes(elementRefAttributeType, false);
				if (attrs.Length > 0) ResolveElementReference(new PropertyValueProxy(propInfo, instance), (ElementRefAttribute)attrs[0]);

				attrs = propInfo.GetCustomAttributes(resourceRefAttributeType, false);
				if (attrs.Length > 0) ResolveResourceReference(new PropertyValueProxy(propInfo, instance), (ResourceRefAttribute)attrs[0]);

				if (recursive)
				{
					attrs = propInfo.GetCustomAttributes(sceneComponentAttributeType, false);
					if (attrs.Length > 0)
					{
						object refValue = new PropertyValueProxy(propInfo, instance).Value;
						if (null != refValue)
						{
							ResolveInstanceReferences(refValue, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves given resource reference.
		/// </summary>
		/// <param name="valueProxy"></param>
		/// <param name="resourceRefAttribute"></param>
		private void ResolveResourceReference(IValueProxy valueProxy, ResourceRefAttribute resourceRefAttribute)
		{
			// Without an explicit id, the member name is the lookup key.
			string resourceID = resourceRefAttribute.ResourceID ?? valueProxy.Name;
			object resource;
			// A missing, non-required resource leaves the member's current value untouched.
			if (this._resources.TryGet<object>(resourceID, out resource))
			{
				// Accepts subclasses and implemented interfaces, not only the exact member type.
				if (valueProxy.ValueType.IsInstanceOfType(resource))
				{
					valueProxy.Value = resource;
				}
				else
				{
					throw new ResourceReferenceResolveException(string.Format("Resource of type '{0}' can not be cast to value of type '{1}'", resource.GetType().FullName, valueProxy.ValueType.FullName), resourceID);
				}
			}
			else if (resourceRefAttribute.Required)
			{
				throw new ResourceReferenceResolveException("Resource doesn't exist", resourceID);
			}
		}

		/// <summary>
		/// Resolves given element reference.
		/// </summary>
		/// <param name="valueProxy"></param>
		/// <param name="elementRefAttribute"></param>
		private void ResolveElementReference(IValueProxy valueProxy, ElementRefAttribute elementRefAttribute)
		{
			// Without an explicit id, the member name is the lookup key.
			string elementID = elementRefAttribute.ElementID ?? valueProxy.Name;
			Element element = this.FindElementById(elementID);
			if (null != element)
			{
				if (valueProxy.ValueType.IsInstanceOfType(element))
				{
					valueProxy.Value = element;
				}
				else
				{
					throw new ElementReferenceResolveException(string.Format("Element of type '{0}' can not be cast to value of type '{1}'", element.GetType().FullName, valueProxy.ValueType.FullName), elementID);
				}
			}
			else if (elementRefAttribute.Required)
			{
				throw new ElementReferenceResolveException("Element doesn't exist", elementID);
			}
		}


		/// <summary>
		/// Scene dispose - unloads it content.
		/// </summary>
		public void Dispose()
		{
			// Unload runs before the resources are disposed, so it can still reach them.
			this.Unload();
			if (null != _resources) _resources.Dispose();
		}


		/// <summary>
		/// Gets scene name.
		/// </summary>
		public String Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets scene base directory.
		/// </summary>
		public String BaseDir
		{
			get { return _baseDir; }
		}

		/// <summary>
		/// Gets timeline object containing scene effects.
		/// </summary>
		public TimeLine TimeLine
		{
			get { return _timeLine; }
		}

		/// <summary>
		/// Gets style sheet.
		/// </summary>
		public override StyleSheet StyleSheet
		{
			get { return _styleSheet; }
		}

		/// <summary>
		/// Gets scene resources.
		/// </summary>
		public IResourceCollection Resources
		{
			get { return _resources; }
		}

		/// <summary>
		/// Scene back ground color.
		/// </summary>
		public ColorU BackgroundColor { get; set; }

		/// <summary>
		/// Scene back ground sprite.
		/// </summary>
		public Sprite BackgroundSprite { get; set; }

		/// <summary>
		/// Scene back ground sprite tint.
		/// </summary>
		public ColorU BackgroundSpriteTint { get; set; }

		/// <summary>
		/// Updates scene.
		/// </summary>
		/// <param name="timeDelta"></param>
		public override void Update(float timeDelta)
		{
			// Timeline effects advance before child elements update in the same frame.
			this.TimeLine.Update(timeDelta);
			base.Update (timeDelta);
		}

		/// <summary>
		/// Draws scene content.
		/// </summary>
		/// <param name="canvas"></param>
		public override void DrawContent(Canvas2D canvas)
		{
			// Invisible means no clear; the sprite then draws over the color, and children draw
			// over both.
			if (BackgroundColor != ColorU.Invisible)
			{
				canvas.Clear(BackgroundColor);
			}
			if (null != BackgroundSprite)
			{
				canvas.DrawSprite(canvas.Region, BackgroundSprite, BackgroundSpriteTint);
			}
			base.DrawContent (canvas);
		}
	}
}
