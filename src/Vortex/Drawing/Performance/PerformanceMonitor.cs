using System;
using Vortex.Utils;

namespace Vortex.Drawing.Performance
{
	/// <summary>
	/// What the device counts while it draws a frame.
	/// </summary>
	public enum DeviceCounter
	{
		VerticesDrawn,
		IndicesDrawn,
		PrimitivesDrawn,
		BatchesRendered,
		TextCharDrawn
	}

	/// <summary>
	/// What the device times while it draws a frame.
	/// </summary>
	public enum DeviceTimer
	{
		Frame,
		Drawing,
		BufferLock,
		BufferUnlock
	}

	/// <summary>
	/// Counters and timers of the current frame; <see cref="Reset"/> starts a new frame.
	/// </summary>
	public sealed class PerformanceMonitor
	{
		private readonly int[] _counters = new int[Enum.GetValues(typeof(DeviceCounter)).Length];
		private readonly double[] _times = new double[Enum.GetValues(typeof(DeviceTimer)).Length];
		private readonly PerfTime[] _starts = new PerfTime[Enum.GetValues(typeof(DeviceTimer)).Length];

		/// <summary>
		/// Gets the value of a counter in this frame.
		/// </summary>
		public int this[DeviceCounter counter]
		{
			get { return _counters[(int)counter]; }
		}

		/// <summary>
		/// Gets the time a timer has measured in this frame, in milliseconds.
		/// </summary>
		public double this[DeviceTimer timer]
		{
			get { return _times[(int)timer]; }
		}

		public void Reset()
		{
			Array.Clear(_counters, 0, _counters.Length);
			Array.Clear(_times, 0, _times.Length);
		}

		public void AddCounter(DeviceCounter counter)
		{
			AddCounter(counter, 1);
		}

		public void AddCounter(DeviceCounter counter, int value)
		{
			_counters[(int)counter] += value;
		}

		public void StartTimer(DeviceTimer timer)
		{
			_starts[(int)timer] = PerfTime.Now;
		}

		public void StopTimer(DeviceTimer timer)
		{
			_times[(int)timer] += (PerfTime.Now - _starts[(int)timer]).Milliseconds;
		}
	}
}
