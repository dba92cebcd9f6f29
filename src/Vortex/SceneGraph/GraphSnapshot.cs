using System;
using System.Collections.Generic;

namespace Vortex.SceneGraph
{
	/// <summary>
	/// Snapshot state of element graph
	/// </summary>
	class GraphSnapshot
	{
		const int DEFAULT_CAPACITY = 256;

		/// <summary>
		/// Elements are stored in depth-first order: each parent comes before its children.
		/// </summary>
		private List<Element> _elements = new List<Element>(DEFAULT_CAPACITY);

		/// <summary>
		/// All elements in snapshot
		/// </summary>
		public IEnumerable<Element> Elements
		{
			get { return this._elements; }
		}

		/// <summary>
		/// Clears elements in snapshot
		/// </summary>
		public void Clear()
		{
			this._elements.Clear();
		}

		/// <summary>
		/// Recursively adds element and its children into snapshot
		/// </summary>
		/// <param name="element">Element to add (may be null)</param>
		public void AddRoot(Element element)
		{
			// A null root is ignored, so callers can pass an optional root without checking it.
			if (null != element)
			{
				this._elements.Add(element);

				foreach (Element child in element.Children)
				{
					// Recursion depth follows tree depth, so a very deep tree could overflow the
					// stack.
					this.AddRoot(child);
				}
			}
		}

		/// <summary>
		/// Updates elements in snapshot
		/// </summary>
		/// <param name="timeDelta">Time in seconds it took for the last quantum to render</param>
		public void Update(Single timeDelta)
		{
			// The elements are the ones captured when the snapshot was taken, so changes to the
			// tree during Update do not change which elements are updated.
			foreach (Element element in this._elements)
			{
				element.Update(timeDelta);
			}
		}
	}
}
