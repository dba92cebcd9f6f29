using System;

using Vortex.Drawing;

namespace Vortex
{
	/// <summary>
	/// Gets a TimeEventStatus as its only argument.
	/// </summary>
	public delegate void EventStatusCallback(TimeEventStatus status);

    /// <summary>
    /// Allows to define a custom game closing behavior.
    /// </summary>
    public delegate void GameClosingHandler(ref Boolean cancel);
}

namespace Vortex
{
	/// <summary>
	/// Defines a set of common methods for updatable objects.
	/// </summary>
	public interface IUpdatable
	{
		/// <summary>
		/// Updates an instance of some class.
		/// </summary>
		/// <param name="timeDelta">Delta time.</param>
		void Update(float timeDelta);
	}
}
