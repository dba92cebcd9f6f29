using System;
using Vortex.Input;

namespace Vortex.SceneGraph
{
	/// <summary>Handles an event of an element, such as its focus or a change of its value.</summary>
	public delegate void GraphEventHandler(Element sender);

	/// <summary>Handles a mouse event of an element.</summary>
	public delegate void MouseGraphEventHandler(Element sender, MouseEventInfo eventInfo);

	/// <summary>Handles a keyboard event of an element.</summary>
	public delegate void KeyboardGraphEventHandler(Element sender, KeyboardEventInfo eventInfo);

	/// <summary>Is called for each element of a subtree.</summary>
	public delegate void ElementCallbackHandler(Element element);

	/// <summary>
	/// An element that shows text, which a layout file gives as the element's inner text.
	/// </summary>
	public interface ITextAwareElement
	{
		string Text { get; set; }
	}

	/// <summary>
	/// A key going down or up, or a typed character, sent to the focused element.
	/// </summary>
	public class KeyboardEventInfo : InputEventInfo
	{
		private readonly VirtualKey _key;
		private readonly char _char;

		public KeyboardEventInfo(Element eventTarget, VirtualKey key, KeyStates keyStates)
			: base(eventTarget, keyStates)
		{
			_key = key;
		}

		public KeyboardEventInfo(Element eventTarget, char charCode, KeyStates keyStates)
			: base(eventTarget, keyStates)
		{
			_char = charCode;
		}

		/// <summary>The key of a key event.</summary>
		public VirtualKey Key
		{
			get { return _key; }
		}

		/// <summary>The character of a character event.</summary>
		public char Char
		{
			get { return _char; }
		}
	}

	/// <summary>
	/// A misuse of the scene graph, such as popping a scene from an empty stack.
	/// </summary>
	public class SceneGraphException : Exception
	{
		public SceneGraphException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// An element reference of a scene that can't be resolved.
	/// </summary>
	public class ElementReferenceResolveException : SceneGraphException
	{
		public ElementReferenceResolveException(string message, string elementId)
			: base(string.Format("{0} (element id '{1}')", message, elementId))
		{
			ElementId = elementId;
		}

		public string ElementId { get; private set; }
	}

	/// <summary>
	/// A resource reference of a scene that can't be resolved.
	/// </summary>
	public class ResourceReferenceResolveException : SceneGraphException
	{
		public ResourceReferenceResolveException(string message, string resourceId)
			: base(string.Format("{0} (resource id '{1}')", message, resourceId))
		{
			ResourceId = resourceId;
		}

		public string ResourceId { get; private set; }
	}
}
