using System;
using System.Xml.Serialization;

namespace Vortex.Drawing.Particles
{
	/// <summary>
	/// Represents range of algorithmic values.
	/// </summary>
	public struct Range
	{
		/// <summary>
		/// Both bounds are plain fields, so From may be greater than To; nothing orders them.
		/// </summary>
		[XmlAttribute]
		public float From;
		[XmlAttribute]
		public float To;

		/// <summary>
		/// To-From
		/// </summary>
		public float Difference {
			get { return To - From; }
		}

		/// <summary>
		/// (From+To) * 0.5f
		/// </summary>
		public float Average {
			// For From 2 and To 6 this gives 4.
			get { return (From + To) * 0.5f; }
		}

		/// <summary>
		/// Initializes new Range.
		/// </summary>
		/// <param name="from">From value.</param>
		/// <param name="to">To value.</param>
		public Range(float from, float to)
		{
			From = from;
			To = to;
		}

		/// <summary>
		/// Initializes new Range with equal from and to values.
		/// </summary>
		public Range(float fromTo)
		{
			From = fromTo;
			To = fromTo;
		}

		/// <summary>
		/// Picks value from range by a given ratio.
		/// </summary>
		/// <param name="ratio">Pick ratio.</param>
		/// <returns>Value from range.</returns>
		public float PickRangeValue(float ratio)
		{
			// Linear interpolation: with From 2, To 6 and ratio 0.25 this gives 3. Ratios outside
			// 0..1 extrapolate past the bounds.
			return From + Difference * ratio;
		}
	}
}
