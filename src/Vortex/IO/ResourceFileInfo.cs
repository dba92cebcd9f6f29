using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Vortex.IO
{
	/// <summary>
	/// Names a resource the engine reads: a manifest resource of the engine (as
	/// <c>Vortex.blank.cur</c>), a file path, a path rooted to the application's folder
	/// (<c>\data\file</c>) or a path under a named folder of the application (<c>{scenes}\Menu\Menu.layout.xml</c>
	/// is <c>scenes/Menu/Menu.layout.xml</c> in the application's folder). Backslashes and slashes both
	/// separate folders.
	/// </summary>
	public class ResourceFileInfo
	{
		private const char FOLDER_OPEN = '{';
		private const char FOLDER_CLOSE = '}';

		private readonly string _fileName;
		private readonly string _path;
		private readonly bool _isManifestResource;

		/// <summary>
		/// Creates the information for a resource name.
		/// </summary>
		/// <param name="fileName">Manifest resource name or path of the resource.</param>
		public ResourceFileInfo(string fileName)
		{
			if (null == fileName) throw new ArgumentNullException("fileName");

			Assembly assembly = typeof(ResourceFileInfo).Assembly;
			_isManifestResource = null != assembly.GetManifestResourceInfo(fileName);
			_fileName = fileName;
			_path = _isManifestResource ? fileName : ResolvePath(fileName);
		}

		/// <summary>
		/// Gets the name of this resource as it was given.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
		}

		/// <summary>
		/// Gets a value indicating whether the resource exists.
		/// </summary>
		public bool Exists
		{
			get { return _isManifestResource || FileSystemResourceProvider.Exists(_path); }
		}

		/// <summary>
		/// Opens a new stream over the resource; the caller disposes it.
		/// </summary>
		/// <exception cref="FileNotFoundException">The resource does not exist.</exception>
		public Stream OpenStream()
		{
			IResourceProvider provider = _isManifestResource
				? new ManifestResourceProvider(typeof(ResourceFileInfo).Assembly, _path)
				: new FileSystemResourceProvider(_path);
			return provider.OpenStream();
		}

		/// <summary>
		/// Reads the whole resource.
		/// </summary>
		public byte[] GetContent()
		{
			using (Stream stream = OpenStream())
			using (MemoryStream memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		/// <summary>
		/// Reads the whole resource as text (UTF-8 unless it starts with another byte order mark).
		/// </summary>
		public string GetContentAsText()
		{
			using (StreamReader reader = new StreamReader(OpenStream(), Encoding.UTF8, true))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Turns a resource path into a file system path.
		/// </summary>
		private static string ResolvePath(string path)
		{
			string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
			if (path.Length > 0 && path[0] == FOLDER_OPEN)
			{
				int close = path.IndexOf(FOLDER_CLOSE);
				if (close > 0)
				{
					path = "\\" + path.Substring(1, close - 1) + path.Substring(close + 1);
				}
			}
			if (PathUtils.IsPathContextRooted(path))
			{
				path = Path.Combine(baseDirectory, PathUtils.EscapeContextRootedPath(path).TrimStart('\\', '/'));
			}
			return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
		}
	}
}
