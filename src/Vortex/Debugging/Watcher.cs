using System;
using Vortex.Interop;

namespace Vortex.Debugging
{
	/// <summary>
	/// Checks the results of the engine's calls into the device: a failed check is logged, and a
	/// failed critical one stops the program with an exception that says what failed.
	/// </summary>
	public static class Watcher
	{
		/// <summary>
		/// Logs an error when the result is a failure.
		/// </summary>
		/// <returns>Whether the result is a success.</returns>
		public static bool Assert(HResult result, string format, params object[] args)
		{
			if (result.IsFailed)
			{
				Log.Error("{0} failed with {1}", Log.Format(format, args), result);
			}
			return result.IsSuccess;
		}

		/// <summary>
		/// Stops the program when the result is a failure, with an exception that says what failed.
		/// </summary>
		public static void AssertCritical(HResult result, string format, params object[] args)
		{
			if (result.IsFailed)
			{
				Crush("{0} failed with {1}", Log.Format(format, args), result);
			}
		}

		/// <summary>
		/// Stops the program: logs the message as a panic and throws it.
		/// </summary>
		public static void Crush(string format, params object[] args)
		{
			string message = Log.Format(format, args);
			Log.Write(Severity.Panic, "{0}", new object[] { message });
			throw new InvalidOperationException(message);
		}
	}
}
