/*
 * Keeps an element's own style values and lazily builds computed values: it copies its own values,
 * then merges each value set the owner's style sheet returns for the owner. Every setter and Clear
 * marks the cache stale, so the next read rebuilds it.
 */
using System;

namespace Vortex.SceneGraph.CSS
{
	public class ElementStyle
	{
		private IStyledElement _owner;
		private StyleValueSet  _values         = new StyleValueSet();
		private StyleValueSet  _computedValues = new StyleValueSet();

		/// <summary>
		/// Starts true so the first read computes.
		/// </summary>
		private bool           _isDiscarded    = true;

		public ElementStyle(IStyledElement owner)
		{
			_owner = owner;
		}

		public object this[StyleKey key]
		{
			get {
				CheckRecompute();
				return _computedValues[key].Value;
			}
			set {
				Discard();
				// A null value stores the property's default with 0 instead of uint.MaxValue.
				if(null != value)
					_values[key] = new StyleValue(value, uint.MaxValue);
				else
					_values[key] = new StyleValue(StyleSheet.GetPropertyInfo(key.Index).DefaultValue, 0);
			}
		}
		
		public T Get<T>(StyleKey key)
		{
			CheckRecompute();
			return (T)_computedValues[key].Value;
		}
		
		public void Clear()
		{
			_values.Clear();
			Discard();
		}
		
		public void Discard()
		{
			_isDiscarded = true;
		}
		
		private void CheckRecompute()
		{
			if(_isDiscarded)
				Recompute();
		}
		
		private void Recompute()
		{
			// Own values form the base before sheet merging.
			_computedValues.Copy(_values);
			StyleSheet styleSheet = _owner.StyleSheet;
			if(null != styleSheet)
			{
				foreach(StyleValueSet styleValues in styleSheet.GetElementStyles(_owner))
					_computedValues.Merge(styleValues);
			}
			_isDiscarded = false;
		}
	}
}
