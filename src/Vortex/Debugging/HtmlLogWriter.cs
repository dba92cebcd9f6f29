using System;
using System.Linq;
using System.Text;
using System.IO;
using Vortex.Utils;
using System.Security;
using System.Reflection;


namespace Vortex.Debugging
{
	/// <summary>
	/// Writes log output to an HTML file.
	/// </summary>
	internal class HtmlLogWriter : IDisposable
	{
		/// <summary>
		/// Indent per nesting level, e.g. level 3 gives 96 px.
		/// </summary>
		private const int PADDING_LEVEL_PX = 32;
		/// <summary>
		/// Arguments: {0} timestamp tooltip, {1} severity used as a CSS class suffix, {2} indent in
		/// px, {3} escaped message.
		/// </summary>
		private static readonly string NORMAL_LINE_TEMPLATE =
			  "<div class='row' title='{0}'>" +
				 "<div style='padding-left: {2}px;'>" +
					"<span class='msg-{1}'>{3}</span>" +
				 "</div>" +
			  "</div>";

		/// <summary>
		/// Details messages start hidden behind a clickable toggle line.
		/// </summary>
		private static readonly string DETAILS_LINE_TEMPLATE =
			  "<div class='row' title='{0}'>" +
				 "<div style='padding-left: {2}px;'>" +
					"<span class='msg-{1}' onclick='toggleDetails(this);'>[+] Show details<br/></span>" +
					"<span class='msg-{1}' style='display: none;'>{3}</span>" +
					"</div>" +
			  "</div>";

		private FileStream _logStream;
		private StreamWriter _logWriter;
		private readonly string TAB_SNIPPET = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
		private int _logLevel = 0;

		/// <summary>
		/// Constructs HTML log writer
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="append"></param>
		public HtmlLogWriter(string fileName, bool append)
		{
			// In append mode a fresh header is written on every open, so one file can hold several
			// header and footer pairs.
			_logStream = File.Open(fileName, append ? FileMode.Append : FileMode.Create);
			_logWriter = new StreamWriter(_logStream, System.Text.Encoding.UTF8);
			// Each line reaches the file immediately, even if Dispose is never called.
			_logWriter.AutoFlush = true;
			WriteHeader();
		}

		/// <summary>
		/// Disposes this HTML file log writer.
		/// </summary>
		public void Dispose()
		{
			// The footer must be written before the writer is disposed.
			WriteFooter();
			_logWriter.Dispose();
			_logStream.Dispose();
		}

		/// <summary>
		/// Writes log header.
		/// </summary>
		private void WriteHeader()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();

			// reads the log file template from the embedded resources
			using (Stream stream = assembly.GetManifestResourceStream("Vortex.Debugging.logfile.template"))
			using (StreamReader streamReader = new StreamReader(stream))
			{
				_logWriter.Write(streamReader.ReadToEnd());
			}
		}

		/// <summary>
		/// Writes log footer.
		/// </summary>
		private void WriteFooter()
		{
			_logWriter.Write("</body></html>");
		}

		/// <summary>
		/// Writes a line of log.
		/// </summary>
		/// <param name="severity"></param>
		/// <param name="message"></param>
		public void WriteLine(Severity severity, string message)
		{
			DateTime dateTime = DateTime.Now;
			// Escaping happens before the br tags are inserted, so those tags are not escaped.
			message = SecurityElement.Escape(message);

			_logWriter.WriteLine(severity == Severity.Details ? DETAILS_LINE_TEMPLATE : NORMAL_LINE_TEMPLATE,
				dateTime.ToString("hh:mm:ss.fff @ MMM dd"),
				severity,
				_logLevel * PADDING_LEVEL_PX,
				message.Replace("\n", "<br />\n").Replace("\t", TAB_SNIPPET)
				);
		}

		/// <summary>
		/// Adds log level.
		/// </summary>
		public void AddLevel()
		{
			_logLevel++;
		}

		/// <summary>
		/// Removes log level.
		/// </summary>
		public void RemoveLevel()
		{
			// Clamped at zero, so an unmatched RemoveLevel never gives negative padding.
			_logLevel = Math.Max(0, _logLevel - 1);
		}
	}
}
