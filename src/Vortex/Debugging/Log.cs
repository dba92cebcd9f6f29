using System;

namespace Vortex.Debugging
{
	/// <summary>
	/// The engine's log. Messages go to the recipients that <see cref="Streams"/> names: the console
	/// and, once <see cref="OpenFile"/> was called, an HTML file. Nesting levels opened by
	/// <see cref="Up()"/>, <see cref="TraceUp"/> and <see cref="ImportantUp"/> indent the messages
	/// written inside them until the returned scope is disposed.
	/// </summary>
	public static class Log
	{
		private const string CONSOLE_INDENT = "  ";
		private static readonly object _syncRoot = new object();
		private static LogStream _streams = LogStream.All;
		private static HtmlLogWriter _fileWriter;
		private static int _level;

		/// <summary>
		/// Gets or sets the recipients of log messages.
		/// </summary>
		public static LogStream Streams
		{
			get { return _streams; }
			set { _streams = value; }
		}

		/// <summary>
		/// Starts writing the log to an HTML file; a file that was open before is closed.
		/// </summary>
		/// <param name="fileName">Name of the HTML file.</param>
		/// <param name="append">Whether the log is added to the end of an existing file.</param>
		public static void OpenFile(string fileName, bool append)
		{
			lock (_syncRoot)
			{
				CloseFile();
				_fileWriter = new HtmlLogWriter(fileName, append);
				for (int n = 0; n < _level; ++n) _fileWriter.AddLevel();
			}
		}

		/// <summary>
		/// Stops writing the log to its HTML file and completes that file.
		/// </summary>
		public static void CloseFile()
		{
			lock (_syncRoot)
			{
				if (null != _fileWriter)
				{
					_fileWriter.Dispose();
					_fileWriter = null;
				}
			}
		}

		#region Messages

		public static void Trace(string format, params object[] args)
		{
			Write(Severity.Normal, format, args);
		}

		public static void Details(string format, params object[] args)
		{
			Write(Severity.Details, format, args);
		}

		public static void Info(string format, params object[] args)
		{
			Write(Severity.Info, format, args);
		}

		public static void Important(string format, params object[] args)
		{
			Write(Severity.Important, format, args);
		}

		public static void Success(string format, params object[] args)
		{
			Write(Severity.Success, format, args);
		}

		public static void Warning(string format, params object[] args)
		{
			Write(Severity.Warning, format, args);
		}

		public static void Error(string format, params object[] args)
		{
			Write(Severity.Error, format, args);
		}

		/// <summary>
		/// Writes an error with the exception that caused it; its stack trace goes one level deeper.
		/// </summary>
		public static void Error(Exception exception, string format, params object[] args)
		{
			Write(Severity.Error, "{0}: {1}", new object[] { Format(format, args), exception.Message });
			using (Up())
			{
				Write(Severity.StackTrace, "{0}", new object[] { exception.StackTrace });
			}
		}

		#endregion

		#region Nesting

		/// <summary>
		/// Opens a nesting level; disposing the result closes it.
		/// </summary>
		public static IDisposable Up()
		{
			lock (_syncRoot)
			{
				_level++;
				if (null != _fileWriter) _fileWriter.AddLevel();
			}
			return new LevelScope();
		}

		/// <summary>
		/// Writes a trace message and opens a nesting level for what follows it.
		/// </summary>
		public static IDisposable TraceUp(string format, params object[] args)
		{
			Trace(format, args);
			return Up();
		}

		/// <summary>
		/// Writes an important message and opens a nesting level for what follows it.
		/// </summary>
		public static IDisposable ImportantUp(string format, params object[] args)
		{
			Important(format, args);
			return Up();
		}

		private static void Down()
		{
			lock (_syncRoot)
			{
				_level = Math.Max(0, _level - 1);
				if (null != _fileWriter) _fileWriter.RemoveLevel();
			}
		}

		private class LevelScope : IDisposable
		{
			private bool _disposed;

			public void Dispose()
			{
				if (!_disposed)
				{
					_disposed = true;
					Down();
				}
			}
		}

		#endregion

		/// <summary>
		/// Formats a message; without arguments the text is taken as it is, braces included.
		/// </summary>
		internal static string Format(string format, object[] args)
		{
			return args.Length > 0 ? string.Format(format, args) : format;
		}

		internal static void Write(Severity severity, string format, object[] args)
		{
			string message = Format(format, args);
			lock (_syncRoot)
			{
				if ((_streams & LogStream.Console) != 0)
				{
					string indent = string.Empty;
					for (int n = 0; n < _level; ++n) indent += CONSOLE_INDENT;
					Console.WriteLine("{0}[{1}] {2}", indent, severity, message);
				}
				if ((_streams & LogStream.File) != 0 && null != _fileWriter)
				{
					_fileWriter.WriteLine(severity, message);
				}
			}
		}
	}
}
