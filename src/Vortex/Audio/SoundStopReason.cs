/*
 * Lists why a sound stopped and the callback signature that receives that reason.
 */
namespace Vortex.Audio
{
	public enum SoundStopReason
	{
		FinishedPlaying,
		StoppedByUser,
		StoppedBySourceRemoval,
	}

	public delegate void SoundStopHandler(ISound sound, SoundStopReason reason);
}
