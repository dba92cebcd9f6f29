using System;

namespace Vortex
{
	/// <summary>
	/// Represents a status of time event.
	/// </summary>
	public class TimeEventStatus
	{
		/// <summary>
		/// Event holder.
		/// </summary>
		protected TimeLine _holder;

		/// <summary>
		/// Event-callback.
		/// </summary>
		protected TimeEvent _event;

		/// <summary>
		/// Event lifetime.
		/// </summary>
		protected float _lifeTime;

        /// <summary>
        /// Event pulse time.
        /// </summary>
		protected float _pulseTime;

        /// <summary>
        /// Time ellapsed.
        /// </summary>
		protected float _ellapsed;

		/// <summary>
		/// Time accumulated since the last pulse callback. It keeps only the remainder after each
		/// pulse.
		/// </summary>
		protected float _pulseTimeEllapsed;

		/// <summary>
		/// Event complete flag.
		/// </summary>
		protected bool _complete;
		
		
		/// <summary>
		/// Factory constructor.
		/// </summary>
		internal TimeEventStatus(TimeLine timeLine, float lifeTime, float pulseTime, TimeEvent timeEvent)
		{
			_holder = timeLine;
			_lifeTime = lifeTime;
			_pulseTime = pulseTime;
			_event = timeEvent;
		}

		/// <summary>
		/// Updates this status and sends the notification.
		/// </summary>
		/// <param name="timeDelta">Time delta</param>
		internal void Update(float timeDelta)
		{
			if (!_complete) {
				// Clamping makes elapsed land exactly on the lifetime, so the equality test below
				// holds. For example, lifetime 2, elapsed 1.9 and delta 0.3 give 2.0, which fires
				// the final callback.
				_ellapsed = Math.Min(_ellapsed + timeDelta, _lifeTime);
				if (_ellapsed == _lifeTime) {
					// The flag is set before the final callback, so IsComplete reads true inside
					// it.
					_complete = true;
					_event.Callback(this);
				}
				else {
					// A zero pulse time means a callback on every update until completion.
					if (_pulseTime == 0.0f) {
						_event.Callback(this);
					}
					else {
						_pulseTimeEllapsed += timeDelta;
						if (_pulseTimeEllapsed >= _pulseTime) {
							// Keeping the remainder stops pulses from drifting. With pulse 0.5 and
							// 0.7 accumulated, 0.2 carries into the next pulse.
							_pulseTimeEllapsed %= _pulseTime;
							_event.Callback(this);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the parent <see cref="TimeLine"/>.
		/// </summary>
		public TimeLine Holder
		{
			get { return _holder; }
		}

		/// <summary>
		/// Returns the parent <see cref="TimeEvent"/>.
		/// </summary>
		public TimeEvent Event
		{
			get { return _event; }
		}

		/// <summary>
		/// Returns the lifetime of parent event.
		/// </summary>
		public float LifeTime
		{
			get { return _lifeTime; }
		}

		/// <summary>
		/// Returns the time, has ellapsed after event creation.
		/// </summary>
		public float Ellapsed
		{
			get { return _ellapsed; }
		}

		/// <summary>
		/// Returns the event complete fraction in the range from [0.0F to 1.0F].
		/// </summary>
		public float Progress
		{
			get { return _ellapsed / _lifeTime; }
		}

		/// <summary>
		/// Gets a value indicating whether the event is complete.
		/// </summary>
		public bool IsComplete
		{
			get { return _complete; }
		}
	}
}
