/*
 * Declares the controls of one playing sound, whose end is reported through OnStop along with a
 * reason.
 */
namespace Vortex.Audio
{
	public interface ISound
	{
		ISoundSource Source { get; }

		void Stop();

		bool Paused { get; set; }

		float Volume { get; set; }

		float Pan { get; set; }

		bool Looped { get; set; }

		int PlayPosition { get; set; }

		float PlaybackSpeed { get; set; }

		int Length { get; }

		bool IsFinished { get; }

		event SoundStopHandler OnStop;
	}
}
