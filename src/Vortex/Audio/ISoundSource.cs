using Vortex.Debugging;

namespace Vortex.Audio
{
	/// <summary>
	/// Represents sound source that can generate streams.
	/// </summary>
	public interface ISoundSource
	{
		string Name { get; }

		bool Streamed { get; set; }

		float DefaultVolume { get; set; }

		/// <summary>
		/// Total length of the sound data.
		/// </summary>
		int Length { get; }

		bool IsSeekingSupported { get; }

		/// <summary>
		/// Loads the sound buffer and plays the sound once.
		/// </summary>
		void PlayOnce();

		/// <summary>
		/// Loads the sound buffer and plays it under sound management.
		/// </summary>
		ISound Play();

		/// <summary>
		/// Loads the sound buffer
		/// </summary>
		/// <param name="looped">If set to <c>true</c>, sound is started in looped mode.</param>
		ISound Play(bool looped);

		/// <summary>
		/// The most general overload; looped and paused set the returned sound's starting Looped
		/// and Paused states.
		/// </summary>
		ISound Play(bool looped, bool paused);
	}
}
