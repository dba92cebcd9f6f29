using System;

namespace Vortex.SceneGraph.Gui
{
	/// <summary>
	/// Implements base for scale-derived widgets like ScrollBar
	/// </summary>
	public class RangeWidget : Widget
	{
		/// <summary>
		/// Minimum value of scale
		/// </summary>
		public virtual int MinValue
		{
			get { return _minValue; }
			set
			{
				_minValue = value;
				// A minimum above the current value pulls the value up through Value, which can
				// raise OnChange.
				if (_minValue > _value)
				{
					Value = _minValue;
				}
			}
		}

		/// <summary>
		/// Maximum value of scale
		/// </summary>
		public virtual int MaxValue
		{
			get { return _maxValue; }
			set
			{
				_maxValue = value;
				// A maximum below the current value pulls the value down through Value.
				if (_maxValue < _value)
				{
					Value = _maxValue;
				}
			}
		}

		/// <summary>
		/// Value
		/// </summary>
		public virtual int Value
		{
			get { return _value; }
			set
			{
				// The minimum is applied last, so if MinValue is greater than MaxValue the result
				// is MinValue.
				Int32 newValue = Math.Max(Math.Min(value, _maxValue), _minValue);
				Boolean isChanged = _value != newValue;
				_value = newValue;
				if (isChanged && null != OnChange)
				{
					OnChange(this);
				}
			}
		}

		/// <summary>
		/// Value ratio to range
		/// </summary>
		public Single ValueRatio
		{
			// The divisor is at least 1, so an empty range gives 0 instead of dividing by zero;
			// e.g. value 25 in 0 to 100 gives 0.25.
			get { return (Single)(Value - MinValue) / Math.Max(MaxValue - MinValue, 1); }
		}

		/// <summary>
		/// Orientation of scrollbar, vertical or horizontal
		/// </summary>
		public virtual Orientation Orientation
		{
			get
			{
				Vortex.Drawing.Vector2 size = Size;
				// A square widget counts as vertical.
				return size.X > size.Y ? Orientation.Horizontal : Orientation.Vertical;
			}
		}

		/// <summary>
		/// Indicates that range values are changed in order max to min
		/// </summary>
		public bool IsReversed
		{
			get { return _isReversed; }
			set { _isReversed = value; }
		}

		/// <summary>
		/// Event which is generated when value is changed
		/// </summary>
		public event GraphEventHandler OnChange;

		/// <summary>
		/// Minimum scale value
		/// </summary>
		protected int _minValue = 0;

		/// <summary>
		/// Maximum scale value
		/// </summary>
		protected int _maxValue = 100;

		/// <summary>
		/// Current value
		/// </summary>
		protected Int32 _value = 0;

		private Boolean _isReversed;
	}
}
