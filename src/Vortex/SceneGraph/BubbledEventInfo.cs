namespace Vortex.SceneGraph
{
	/// <summary>
	/// Holds information about stream of bubble events
	/// </summary>
	public class BubbledEventInfo : EventInfo
	{
		/// <summary>
		/// Constructs BubbledEventInfo with specified target
		/// </summary>
		/// <param name="eventTarget">Target element of event</param>
		public BubbledEventInfo(Element eventTarget) : base(eventTarget)
		{
		}

		/// <summary>
		/// Indicator showing that event bubbling is canceled
		/// </summary>
		/// <remarks>
		/// If this property is set to true then parent elements won't be notified about this event.
		/// </remarks>
		public bool IsCanceled
		{
			// Parent elements read this flag to decide whether the event keeps bubbling.
			get { return this._canceled; }
			set { this._canceled = value; }
		}

		private bool _canceled;
	}
}
