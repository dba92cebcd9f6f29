/*
 * Builds a scene's element tree from an XML layout. The static constructor fills a shared
 * name-to-type registry with concrete, non-scene Element classes from loaded assemblies. Load
 * reads a file's text and passes it to LoadXml, which parses it and requires a single root Scene
 * node whose attributes are applied to the existing scene. Child nodes are then turned recursively
 * into elements. Attributes set properties through the scene's property resolver, "e-" attributes
 * wire events to scene methods, and elements with an Id are assigned to matching scene members.
 * Style and StyleRef tags feed the scene's style sheet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Xml;
using Vortex.Debugging;
using Vortex.IO;
using Vortex.SceneGraph.CSS;
using Vortex.Utils;

namespace Vortex.SceneGraph
{
    #region SceneLayoutXmlException

    /// <summary>
    /// The message is built with string.Format, so literal braces in the format must be doubled.
    /// </summary>
    public class SceneLayoutXmlException
               : Exception
    {
        public SceneLayoutXmlException(string format, params object[] args)
             : base(string.Format(format, args))
        {
        }

        public SceneLayoutXmlException(Exception cause, string format, params object[] args)
             : base(string.Format(format, args), cause)
        {
        }
    }
    #endregion SceneLayoutXmlException

    #region SceneLayoutLoader

    public class SceneLayoutLoader
    {
        #region Class fields

        /// <summary>
        /// Each registered type appears twice, under its short name and under its full name. Keys
        /// are compared ordinally and case-sensitively, so node names must match exactly.
        /// </summary>
        private static readonly Dictionary<string, Type> _sceneElementNameMapping
            = new Dictionary<string, Type>();

        /// <summary>
        /// The loader's own assembly, used both as the identity checked by ScanAssembly and as the
        /// reference other assemblies must carry.
        /// </summary>
        private static readonly Assembly THIS_ASSEMBLY = Assembly.GetExecutingAssembly();
        private static readonly Type ELEMENT_TYPE = typeof(Element);
        private static readonly Type SCENE_TYPE = typeof(BaseScene);

        #region XML special tags and attributes
        private static readonly string STYLE_TAG = "Style";
        private static readonly string STYLEREF_TAG = "StyleRef";
        /// <summary>
        /// An attribute such as e-Click="OnClick" binds the element's Click event to the scene
        /// method OnClick.
        /// </summary>
        private static readonly string EVENT_ATTRIBUTE_PREFIX = "e-";
        private static readonly string STYLE_ATTRIBUTE = "Style";

        /// <summary>
        /// The Style attribute has the form "Name: value; Name2: value2".
        /// </summary>
        private static readonly char[] STYLE_SEPARATOR = new char[] { ';' };
        private static readonly char STYLE_PROPERTY_VALUE_SEPARATOR = ':';
        #endregion XML special tags and attributes

        #region Initialization
        /// <summary>
        /// Runs once before the first use of the class and sees only the assemblies loaded at that
        /// moment; assemblies loaded later must be passed to ScanAssembly explicitly.
        /// </summary>
        static SceneLayoutLoader()
        {
            // On class initialization, scan loaded assemblies for SceneGraph element types
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies ();
            foreach (Assembly currentAssembly in loadedAssemblies)
             ScanAssembly (currentAssembly);
        }
        #endregion

        #endregion

        #region Instance fields
        private BaseScene _scene;
        private Type _sceneType;
        #endregion

        /// <summary>
        /// The scene is the target of all loading; its runtime type is used to look up members for
        /// Id binding and event handlers.
        /// </summary>
        public SceneLayoutLoader(BaseScene scene)
        {
            _scene = scene;
            _sceneType = scene.GetType();
        }

        #region class methods

        /// <summary>
        /// Registers types only from this assembly or from assemblies that reference it;
        /// GetExportedTypes yields public types only.
        /// </summary>
        public static void ScanAssembly (Assembly assembly)
        {
            if (null == assembly) throw new ArgumentNullException ("assembly");

            // Ignore all assemblies that don't references Vortex.dll
            if (assembly == THIS_ASSEMBLY || CheckRefersVortexAssembly (assembly))
            {
                using (Log.TraceUp ("Scanning assembly '{0}' for SceneGraph elements...", assembly.FullName))
                {
                    Type[] exportedTypes = assembly.GetExportedTypes();

                    foreach (Type assemblyType in exportedTypes)
                    {
                        // Find only addressable public classes, that implements SceneGraph Element interface
                        if (assemblyType.IsClass && !assemblyType.IsAbstract
                            && ELEMENT_TYPE.IsAssignableFrom(assemblyType) 
                            && ! SCENE_TYPE.IsAssignableFrom (assemblyType) // exclude scenes
                        )
                        {
                            RegisterElementType(assemblyType);
                            Log.Info ("Found element of type '{0}', short name: '{1}'", assemblyType.FullName, assemblyType.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A later registration wins the short name. The earlier type's full-name key is kept, so
        /// it can still be reached by its full name.
        /// </summary>
        public static void RegisterElementType(Type type)
        {
            if (null == type) throw new ArgumentNullException("type");

            var typeShortName = type.Name;
            Type existingMappedType;

            // Both keys are cleared first so the Add calls cannot fail on duplicates. For example,
            // after registering A.Button and then B.Button, "Button" and "B.Button" resolve to B,
            // while "A.Button" still resolves to A.
            if (_sceneElementNameMapping.TryGetValue(typeShortName, out existingMappedType))
            {
                if (existingMappedType != type)
                {
                    Log.Warning("Scene Element of type '{0}' hides another type '{1}' short name '{2}'",
                        type.FullName, existingMappedType.FullName, typeShortName);
                }

                _sceneElementNameMapping.Remove(typeShortName);
                _sceneElementNameMapping.Remove(type.FullName);
            }

            _sceneElementNameMapping.Add(typeShortName, type);
            _sceneElementNameMapping.Add(type.FullName, type);
        }

        /// <summary>
        /// Compares full display names, so the version, culture and public key token must all match
        /// the loaded assembly exactly.
        /// </summary>
        private static bool CheckRefersVortexAssembly (Assembly assembly)
        {
            AssemblyName vortexAssemblyName = THIS_ASSEMBLY.GetName();
            AssemblyName [] referencedAssemblies = assembly.GetReferencedAssemblies();

            foreach (AssemblyName assemblyName in referencedAssemblies) {
                if (assemblyName.FullName == vortexAssemblyName.FullName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts either a short or a full type name and returns null when the name is unknown.
        /// </summary>
        private static Type FindElementType(string elementName)
        {
            Type type;
            _sceneElementNameMapping.TryGetValue(elementName, out type);
            return type;
        }

        #endregion

        #region Public methods

        public void Load (string xmlFilePath)
        {
            if (null == xmlFilePath) throw new ArgumentNullException ("xmlFilePath");

            using (Log.TraceUp ("Loading scene layout from file '{0}'", xmlFilePath))
            {
                // The path is interpreted by ResourceFileInfo, and the whole file is read as text
                // before parsing.
                LoadXml (new ResourceFileInfo (xmlFilePath).GetContentAsText());
            }
        }

        public void LoadXml(string xmlLayoutDefinition)
        {
            if (null == xmlLayoutDefinition) throw new ArgumentNullException("xmlLayoutDefinition");

            using (Log.TraceUp ("Parsing XML scene layout definition"))
            {
                Log.Details (xmlLayoutDefinition);

                PerfTime start = PerfTime.Now;

                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external entities and DTDs are not fetched from outside the
                // string.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlLayoutDefinition);
                ProcessDocument (xmlDocument);

                PerfTimeSpan loadTimePerfSpan = PerfTime.Now - start;
                Log.Trace("Layout load time: {0:F1} ms", loadTimePerfSpan.Milliseconds);
            }
        }
        #endregion

        #region Instance methods

        private void ProcessDocument(XmlDocument document)
        {
            // The query is relative to the document node, so it matches only a root element named
            // exactly "Scene"; any other root name throws.
            XmlNodeList scenes = document.SelectNodes ("Scene");
            if (scenes.Count == 1)
            {
                // Ensure we're parsing XML to the same types
                // The Scene node becomes current scene (instead of _scene = new SceneType(...))
                XmlNode sceneXmlNode = scenes [0];
                // The root's attributes and children are applied to the scene passed to the
                // constructor instead of to a new instance.
                ProcessElementNodeProperties (_scene, sceneXmlNode);
                ProcessNodeContent (_scene, sceneXmlNode.ChildNodes);
            } 
            else 
            {
                throw new SceneLayoutXmlException (
                    "Scene layout XML should have single root node 'Scene'");
            }
        }

        private void ProcessNodeContent(Element parentElement, XmlNodeList elementInnerNodes)
        {
            #region process children

            // Children are collected and attached only after the loop. Each child is therefore
            // fully built, with properties, binding and its own subtree, before AddChild, and
            // document order is kept.
            List<Element> unbindedNodes = new List<Element>();

            foreach (XmlNode innerNode in elementInnerNodes)
            {
                // Text, comment and whitespace nodes are skipped here; text content is handled in
                // ProcessElementNodeProperties.
                if (innerNode.NodeType == XmlNodeType.Element)
                {
                    // Style and StyleRef nodes go to the scene-wide style sheet wherever they are
                    // nested, and they produce no element.
                    if (innerNode.Name == STYLE_TAG)
                    {
                        // Embedded CSS
                        ProcessEmbeddedStyleSheetNode(innerNode);
                    }
                    else if (innerNode.Name == STYLEREF_TAG)
                    {
                        ProcessStyleRefNode(innerNode);
                    }
                    else
                    {
                        // Normal node
                        unbindedNodes.Add (ProcessNode(innerNode));
                    }
                }
            }

            foreach (Element element in unbindedNodes)
            {
                parentElement.AddChild(element);
            }

            #endregion
        }

        /// <summary>
        /// Accepted only when the node is empty and has a File attribute; otherwise a warning and
        /// the node's XML are logged and it is ignored.
        /// </summary>
        private void ProcessStyleRefNode(XmlNode node)
        {
            if (! node.HasChildNodes)
            {
                XmlAttribute file = node.Attributes ["File"];
    
                if (null != file)
                {
                    string cssUri = file.Value;

                    // Context-rooted paths are escaped through PathUtils, and other rooted paths
                    // are used unchanged. Relative paths are joined to the scene's BaseDir with a
                    // backslash, so BaseDir "ui" and File "main.css" give "ui\main.css".
                    if (PathUtils.IsPathContextRooted (cssUri))
                    {
                        cssUri = PathUtils.EscapeContextRootedPath (cssUri);
                    }
                    else if (! PathUtils.IsPathRooted (cssUri))
                    {
                        cssUri = _scene.BaseDir + @"\" + cssUri;
                    }

                    _scene.StyleSheet.ParseCSSFile(cssUri);
                    return;
                }
            }

            Log.Warning("Invalid style reference tag");

            using (Log.Up())
            {
                Log.Details(node.OuterXml);
            }
        }

        private void ProcessEmbeddedStyleSheetNode(XmlNode node)
        {
            // InnerXml is passed as is, so any markup inside the Style tag becomes part of the CSS
            // text.
            _scene.StyleSheet.ParseCSS (node.InnerXml);
        }

        private Element ProcessNode(XmlNode node)
        {
            Type elementType = FindElementType(node.Name);
            if (null == elementType) {
                throw new SceneLayoutXmlException(
                    "Unable to resolve node '{0}' into entity element",
                    node.Name);
            }

            // Requires a public parameterless constructor; Activator throws otherwise.
            Element newElement = (Element) Activator.CreateInstance(elementType);
            // Properties are set before binding so that an Id given as an attribute is known.
            // Binding happens before the children are built, so the scene member is assigned
            // before its descendants exist.
            ProcessElementNodeProperties(newElement, node);
            TryBindToSceneFieldOrProperty(newElement);

            XmlNodeList inn = node.ChildNodes;
            if (inn.Count >= 1) {
               ProcessNodeContent(newElement, inn);
            }

            return newElement;
        }

        /// <summary>
        /// The element's Id is matched case-sensitively, first against a public or non-public
        /// instance property of the scene and then against a field. A member is assigned only when
        /// its type accepts the element, and mismatches are skipped silently. An empty or null Id
        /// binds nothing.
        /// </summary>
        private void TryBindToSceneFieldOrProperty(Element currentElement)
        {
            const BindingFlags BINDING_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            if (! string.IsNullOrEmpty (currentElement.Id))
            {
                PropertyInfo sceneProperty = _sceneType.GetProperty (currentElement.Id, BINDING_FLAGS);
                if (null != sceneProperty 
                    && sceneProperty.PropertyType.IsInstanceOfType(currentElement))                                                      
                {
                    // Assigning a property needs a set accessor; PropertyInfo.SetValue throws
                    // ArgumentException when there is none.
                    sceneProperty.SetValue(_scene, currentElement, null);
                }
                else
                {
                    FieldInfo sceneField = _sceneType.GetField (currentElement.Id, BINDING_FLAGS);
                    if (null != sceneField 
                        && sceneField.FieldType.IsInstanceOfType(currentElement))
                    {
                        sceneField.SetValue(_scene, currentElement);
                    }
                }
            }
        }

        private void ProcessElementNodeProperties(Element targetElement, XmlNode node)
        {
            #region process attributes
            // Attributes are applied in document order, so a later attribute can overwrite what an
            // earlier one set.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                ProcessElementAttribute (targetElement, attribute);
            }
            #endregion

            #region process node inner text
            ITextAwareElement textElement = targetElement as ITextAwareElement;
            if (textElement != null)
            {
                // InnerText joins the text of all descendant nodes. Surrounding whitespace is
                // trimmed and tabs and carriage returns are removed, while line feeds are kept: "
                // Hi\r\n\tthere " becomes "Hi\nthere". Text that is only whitespace leaves Text
                // unchanged.
                string innerText = node.InnerText.Trim();
                if ( innerText.Length > 0 )
                {
                  textElement.Text = innerText.Replace("\t","").Replace("\r","");
                }

            }
            #endregion
        }

        private void ProcessElementAttribute (Element targetElement, XmlAttribute attribute)
        {
            string attrName = attribute.Name;

            // The match is exact and case-sensitive; only "Style" is treated as inline style.
            if (STYLE_ATTRIBUTE == attrName)
            {
                ParseStyleString(targetElement, attribute.Value);
            } 
            else if (attrName.StartsWith (EVENT_ATTRIBUTE_PREFIX))
            {
                ProcessEventAttribute (targetElement, attribute);
            } 
            else 
            {
                ResolveElementProperty(targetElement, attribute.Name, attribute.Value);
            }
        }

        private void ResolveElementProperty(Element targetElement, string propertyName, string propertyValue)
        {
            // The scene's resolver converts the raw attribute string into the property's type.
            IPropertyResolver resolver = _scene.GetPropertyResolver ();
            
            Type elementType = targetElement.GetType();
            // GetProperty(string) finds public properties only; an unknown name throws.
            PropertyInfo propertyInfo = elementType.GetProperty (propertyName);
            if (null == propertyInfo)
            {
                throw new SceneLayoutXmlException(
                    "Unable to find property '{0}' of element type '{1}'",
                    propertyName, elementType.FullName);
            }

            object propertyValueObj = resolver.ResolveProperty (propertyName, propertyInfo.PropertyType, propertyValue);

            // In string properties the two-character sequence backslash-n becomes a newline, so
            // "A\nB" in XML yields two lines.
            if (null != propertyValueObj && propertyInfo.PropertyType == typeof (string))
            {
                propertyValueObj = ((string) propertyValueObj).Replace ("\\n", "\n");
            }
            propertyInfo.SetValue(targetElement, propertyValueObj, null);
        }

        private void ProcessEventAttribute (Element targetElement, XmlAttribute attribute)
        {
            string eventName = attribute.Name;
            
            Type elementType = targetElement.GetType();
            
            // Strips the prefix, so "e-Click" gives the event name "Click".
            string elementEventName = eventName.Substring(EVENT_ATTRIBUTE_PREFIX.Length);
            string scenceHandlerName = attribute.Value;
            
            System.Reflection.EventInfo elementEventInfo = elementType.GetEvent(elementEventName);
            if (null == elementEventInfo)
            {
                throw new SceneLayoutXmlException(
                    "Unable to find event '{0}' specified by event property {1}", 
                    elementEventName, eventName);
            }

            // The handler may be public or non-public but must be an instance method; an
            // overloaded name makes GetMethod throw AmbiguousMatchException.
            MethodInfo sceneMethod = _sceneType.GetMethod(scenceHandlerName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            
            if (null == sceneMethod)
            {
                throw new SceneLayoutXmlException(
                    "Unable to find method '{0}' specified by event property {1}",
                    scenceHandlerName, eventName);
            }

            // With throwOnBindFailure false, a signature mismatch returns null instead of
            // throwing; the check below turns that into a layout exception.
            Delegate eventHandler = Delegate.CreateDelegate(elementEventInfo.EventHandlerType, _scene, sceneMethod, false);
            if (null == eventHandler)
            {
                throw new SceneLayoutXmlException(
                    "Unable to bind instance method '{0}' ('{1}') with event '{2}' of type '{3}'. Method/delegate signature mismatch", 
                    sceneMethod.Name, _sceneType.FullName, 
                    elementEventInfo.Name, elementEventInfo.EventHandlerType.FullName
                    );
            }

            elementEventInfo.AddEventHandler (targetElement, eventHandler);
        }

        private void ParseStyleString(Element targetElement, string styleString)
        {
            // Splitting with RemoveEmptyEntries drops only empty strings, so "Color: Red;
            // ;Width:10" yields three entries. The " " entry trims to "", has no colon and is
            // logged as unrecognized.
            string [] styleExpressions = styleString.Split (STYLE_SEPARATOR,StringSplitOptions.RemoveEmptyEntries);

            foreach (string styleExpression in styleExpressions)
            {
                string strippedStyleExpression = styleExpression.Trim();
                int valueIndex = strippedStyleExpression.IndexOf(STYLE_PROPERTY_VALUE_SEPARATOR);
                
                // The colon must be neither the first nor the last character. "Color:" is
                // rejected, while "Image: a:b" splits at the first colon, giving name "Image" and
                // value "a:b".
                if (valueIndex > 0 && valueIndex < strippedStyleExpression.Length - 1)
                {
                    string propertyName = strippedStyleExpression.Substring(0, valueIndex).Trim();
                    string propertyValueAsString = strippedStyleExpression.Substring(valueIndex + 1).Trim();
                    
                    // The key derived from the name supplies the name and target type that the
                    // resolver needs for conversion.
                    StyleKey styleKey = new StyleKey (propertyName);
                    
                    object propertyValueAsObject = _scene.GetPropertyResolver()
                        .ResolveProperty(styleKey.Name, styleKey.Type, propertyValueAsString);

                    targetElement.Style [styleKey] = propertyValueAsObject;
                } 
                else
                {                                        
                    Log.Warning ("Unable to recognize style expression '{0}'", strippedStyleExpression);
                }
            }
        }

        #endregion
    }
    #endregion SceneLayoutLoader
}
