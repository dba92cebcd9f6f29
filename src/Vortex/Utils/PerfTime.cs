using System.Diagnostics;

namespace Vortex.Utils
{
	/// <summary>
	/// A moment read from the high-resolution performance counter.
	/// </summary>
	public struct PerfTime
	{
		private readonly long _ticks;

		private PerfTime(long ticks)
		{
			_ticks = ticks;
		}

		/// <summary>
		/// Gets the current moment.
		/// </summary>
		public static PerfTime Now
		{
			get { return new PerfTime(Stopwatch.GetTimestamp()); }
		}

		/// <summary>
		/// Gets the time between two moments.
		/// </summary>
		public static PerfTimeSpan operator -(PerfTime end, PerfTime start)
		{
			return new PerfTimeSpan(end._ticks - start._ticks);
		}
	}

	/// <summary>
	/// Time between two <see cref="PerfTime"/> moments.
	/// </summary>
	public struct PerfTimeSpan
	{
		private readonly long _ticks;

		internal PerfTimeSpan(long ticks)
		{
			_ticks = ticks;
		}

		/// <summary>
		/// Gets the span in seconds.
		/// </summary>
		public double Seconds
		{
			get { return (double)_ticks / Stopwatch.Frequency; }
		}

		/// <summary>
		/// Gets the span in milliseconds.
		/// </summary>
		public double Milliseconds
		{
			get { return Seconds * 1000.0; }
		}
	}
}
