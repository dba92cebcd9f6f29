using System;

namespace Vortex.Debugging
{
	/// <summary>
	/// Checks the results of the engine's calls into the device: a failed check is logged, and a
	/// failed critical one stops the program with an exception that says what failed.
	/// </summary>
	public static class Watcher
	{
		/// <summary>
		/// Stops the program: logs the message as a panic and throws it.
		/// </summary>
		public static void Crush(string format, params object[] args)
		{
			string message = args.Length > 0 ? string.Format(format, args) : format;
			Log.Write(Severity.Panic, "{0}", new object[] { message });
			throw new InvalidOperationException(message);
		}
	}
}
