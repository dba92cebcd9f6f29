using System.Collections.Generic;

namespace Vortex
{
	/// <summary>
	/// Holds time events that are running: each one gets its callback on its pulses and at the end of
	/// its life time, and is dropped once it is complete.
	/// </summary>
	public class TimeLine : IUpdatable
	{
		private List<TimeEventStatus> _events = new List<TimeEventStatus>();

		/// <summary>
		/// Starts a time event.
		/// </summary>
		/// <param name="timeEvent">Event whose callback is invoked.</param>
		/// <param name="lifeTime">Time after which the event gets its last callback and completes.</param>
		/// <param name="pulseTime">Time between callbacks before that; zero calls back on every update.</param>
		/// <returns>Status of the started event.</returns>
		public TimeEventStatus Add(TimeEvent timeEvent, float lifeTime, float pulseTime)
		{
			if (null == timeEvent) throw new System.ArgumentNullException("timeEvent");

			TimeEventStatus status = new TimeEventStatus(this, lifeTime, pulseTime, timeEvent);
			_events.Add(status);
			return status;
		}

		/// <summary>
		/// Updates every running event and drops the completed ones.
		/// </summary>
		/// <param name="timeDelta">Time delta.</param>
		public void Update(float timeDelta)
		{
			// A callback may add events: those wait for the next update.
			foreach (TimeEventStatus status in _events.ToArray())
			{
				status.Update(timeDelta);
			}
			_events.RemoveAll(status => status.IsComplete);
		}
	}
}
