using System;
using Vortex.Debugging;
using System.IO;

namespace Vortex.Debugging
{
	#region Log recipient types

	/// <summary>
	/// A flags enum: values combine bitwise, so one message can go to several recipients.
	/// </summary>
	[Flags]
	public enum LogStream
	{
		/// <summary>
		/// None is 0, so HasFlag(None) is always true; test recipients with a bitwise &amp; against
		/// a nonzero flag.
		/// </summary>
		None = 0,
		Console = 1,
		File = 2,
		/// <summary>
		/// Lists every recipient; a new stream must be added here too for All to keep covering it.
		/// </summary>
		All = Console | File
	}

	#endregion

	#region Severity types

	/// <summary>
	/// Shows if this is just an usual debug message that doesn't indicate good news (success of smth) or error.
	/// </summary>
	public enum Severity
	{
		/// <summary>
		/// This is the stack trace message. Weak severity (low order).
		/// </summary>
		StackTrace,

		/// <summary>
		/// Some operation has successfully finished. Strong severity (high order).
		/// </summary>
		Success,

		/// <summary>
		/// Detailed information that usually shouldn't be shown to the end user. Weak severity (low order).
		/// </summary>
		Details,

		/// <summary>
		/// Informational message that usually should be shown to the end user. Weak severity (low order).
		/// </summary>
		Info,

		/// <summary>
		/// Common log message that should be considered by the end user. Weak severity (low order).
		/// </summary>
		Normal,

		/// <summary>
		/// Warning related to the application stability: invalid user input, invalid usage of the library.
		/// Weak severity (low order).
		/// </summary>
		Important,

		/// <summary>
		/// A warning that to often indicates failure or error, or can lead to the failure later. Weak severity (low order).
		/// </summary>
		Warning,

		/// <summary>
		/// Indicates a failure that is a result of errorneous environment setup rather than fatal consequences,
		/// and determines the effected component. Strong severity (high order).
		/// </summary>
		Error,

		/// <summary>
		/// Fatal error that means that application operability is at risk or usually the full failure.
		/// Extra-high severity (very high order).
		/// </summary>
		Panic
	}

	#endregion
}
