/*
 * Declares engine-wide pause, volume and stop-all controls, and lets the engine be disposed.
 */
using System;

namespace Vortex.Audio
{
	public interface ISoundEngine : IDisposable
	{
		string DriverName { get; }

		bool Paused { get; set; }

		float Volume { get; set; }

		void StopAllSounds();
	}
}
