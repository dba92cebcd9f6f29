using System;
using System.IO;

namespace Vortex.IO
{
	/// <summary>
	/// Utility functions for path resolving
	/// </summary>
	public static class PathUtils
	{
		private const char ROOT_CHAR1 = '\\';
		private const char ROOT_CHAR2 = '/';

		/// <summary>
		/// Checks whether path is rooted to context.
		/// Path is rooted if it starts with slash symbols
		/// </summary>
		/// <param name="path">Path string to check</param>
		/// <returns>true if path is rooted to context, false otherwise</returns>
		public static bool IsPathContextRooted(String path)
		{
			if (null == path)
			{
				throw new ArgumentNullException("path");
			}
			// A single leading slash or backslash means the path is rooted to the context.
			if (path.Length > 0 && (path[0] == ROOT_CHAR1 || path[0] == ROOT_CHAR2))
			{
				// Two leading separators, as in a UNC path such as "\\server", do not count as
				// context rooted.
				if (path.Length == 1 || (path[1] != ROOT_CHAR1 && path[1] != ROOT_CHAR2))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes context-rooted character sequence from path
		/// </summary>
		/// <param name="path">Path to remove context root from</param>
		/// <returns>Path without context root character sequence at the beginning</returns>
		public static string EscapeContextRootedPath(String path)
		{
			if (null == path)
			{
				throw new ArgumentNullException("path");
			}
			// The first character is removed without checking it, so callers should first confirm
			// the path with IsPathContextRooted.
			if (path.Length > 0)
			{
				return path.Substring(1);
			}
			return path;
		}

		/// <summary>
		/// Checks whether path is explicitly rooted (starts with drive letter or directory separator)
		/// </summary>
		/// <param name="path">Path to check</param>
		/// <returns>true if it is rooted, false if it is relative to context</returns>
		public static bool IsPathRooted(String path)
		{
			if (null == path)
			{
				throw new ArgumentNullException("path");
			}
			return System.IO.Path.IsPathRooted(path);
		}
	}
}
