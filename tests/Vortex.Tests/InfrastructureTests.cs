/*
 * Tests three infrastructure pieces. They check the HTML log writer's indentation, escaping,
 * detail toggles and closing tags, and resource lookup both by manifest name and by folder path.
 * They also check that a TimeLine event pulses once its pulse time is reached and then fires a
 * final completing call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Vortex.Debugging;
using Vortex.IO;
using Xunit;

namespace Vortex.Tests
{
	public class InfrastructureTests
	{
		[Fact]
		public void LogWritesNestedLevelsToHtmlFile()
		{
			string fileName = Path.Combine(Path.GetTempPath(), "vortex-log-test.html");
			// The log file is written to the temp folder and read back after CloseFile.
			Log.OpenFile(fileName, false);
			try
			{
				// The asserts expect TraceUp's own message at 0px and messages inside its scope at
				// 32px, so each nested level adds 32 pixels of padding.
				using (Log.TraceUp("Loading <scene>"))
				{
					Log.Warning("Inner {0}", 1);
					using (Log.Up())
					{
						Log.Details("Deep");
					}
				}
				Log.Success("Outer");
				// The exception text "No {value}" must appear verbatim, so its braces are not
				// treated as a format placeholder.
				Log.Error(new InvalidOperationException("No {value}"), "Loading {0}", "a.png");
			}
			finally
			{
				// Closing in finally still runs if a log call throws, and the EndsWith check
				// relies on the closing tags being written here.
				Log.CloseFile();
			}
			string html = File.ReadAllText(fileName);
			Assert.Contains("function toggleDetails", html);
			Assert.Contains("padding-left: 0px;'><span class='msg-Normal'>Loading &lt;scene&gt;", html);
			Assert.Contains("padding-left: 32px;'><span class='msg-Warning'>Inner 1", html);
			// A Details message is shown as a clickable "[+] Show details" span, with its text in
			// a second span that is hidden by default.
			Assert.Matches("padding-left: 64px;'><span class='msg-Details' onclick='toggleDetails\\(this\\);'>\\[\\+\\] Show details<br/></span><span class='msg-Details' style='display: none;'>Deep", html);
			Assert.Contains("padding-left: 0px;'><span class='msg-Success'>Outer", html);
			Assert.Contains("<span class='msg-Error'>Loading a.png: No {value}", html);
			Assert.EndsWith("</body></html>", html);
		}

		[Fact]
		public void ResourcesAreFoundByManifestNameAndFolderPath()
		{
			var manifest = new ResourceFileInfo("Vortex.Debugging.logfile.template");
			Assert.True(manifest.Exists);
			Assert.StartsWith("<!DOCTYPE html>", manifest.GetContentAsText());

			// The "{data}" prefix and a leading "\data" backslash path resolve to the same file:
			// "resource text\n" is 13 characters plus the newline, which gives 14 bytes.
			var folder = new ResourceFileInfo("{data}\\sample.txt");
			Assert.True(folder.Exists);
			Assert.Equal("resource text\n", folder.GetContentAsText());
			Assert.Equal(14, new ResourceFileInfo("\\data\\sample.txt").GetContent().Length);

			var missing = new ResourceFileInfo("{data}\\missing.txt");
			Assert.False(missing.Exists);
			// A missing resource reports Exists as false, and opening it throws
			// FileNotFoundException.
			Assert.Throws<FileNotFoundException>(() => missing.OpenStream());
		}

		[Fact]
		public void TimeEventsFireOnPulseAndAtEndOfLife()
		{
			var calls = new List<float>();
			var completes = new List<bool>();
			var timeLine = new TimeLine();
			// By the asserts, 2 is the lifetime and 0.5 the pulse interval. At 0.25 nothing fires,
			// at 0.5 one pulse fires, and a 2-second step then yields a single completing call
			// with Ellapsed clamped to 2 instead of extra pulses.
			TimeEventStatus status = timeLine.Add(new TimeEvent(s => { calls.Add(s.Ellapsed); completes.Add(s.IsComplete); }), 2f, 0.5f);

			timeLine.Update(0.25f);
			Assert.Empty(calls);
			// Reaching the pulse time is enough.
			timeLine.Update(0.25f);
			Assert.Equal(new[] { 0.5f }, calls);
			timeLine.Update(2f);
			Assert.Equal(new[] { 0.5f, 2f }, calls);
			// The final call is told apart from a pulse.
			Assert.Equal(new[] { false, true }, completes);
			Assert.True(status.IsComplete);
			Assert.Equal(1f, status.Progress);

			// Once the event is complete, further updates never call it.
			timeLine.Update(1f);
			Assert.Equal(2, calls.Count);
		}
	}
}
