using System;
using System.Collections.Generic;
using Vortex.IO;

namespace Vortex.Resources
{
	/// <summary>
	/// Resources found by id: what a resource file describes, or what is added in code.
	/// </summary>
	public interface IResourceCollection
	{
		/// <summary>
		/// Gets a resource of a type by id.
		/// </summary>
		/// <exception cref="ResourceException">There is no resource of that type and id.</exception>
		T Get<T>(string resourceId);

		/// <summary>
		/// Gets a resource of a type by id, if there is one.
		/// </summary>
		bool TryGet<T>(string resourceId, out T resource);
	}

	/// <summary>
	/// Sections of a resource file; each can give the base folder of the files its resources name.
	/// </summary>
	public enum ResourceSection
	{
		Sprites,
		Fonts,
		Cursors
	}

	/// <summary>
	/// A collection of resources, loaded from a resource file, that owns what it loaded.
	/// </summary>
	public class ResourceCollection : IResourceCollection, IDisposable
	{
		private readonly Dictionary<string, object> _resources = new Dictionary<string, object>();
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		/// <summary>
		/// Loads the resources a resource file describes; file names in it are taken relative to
		/// the file's folder unless a section gives another base folder.
		/// </summary>
		/// <param name="fileName">Name of the resource file (any name <see cref="ResourceFileInfo"/> reads).</param>
		/// <param name="collection">The loaded resources, or null when there is no such file.</param>
		/// <returns>Whether the file exists.</returns>
		/// <exception cref="ResourceFileParseException">The file is not a valid resource file.</exception>
		public static bool TryLoad(string fileName, out ResourceCollection collection)
		{
			collection = null;
			if (!new ResourceFileInfo(fileName).Exists) return false;

			var loaded = new ResourceCollection();
			try
			{
				int folderEnd = fileName.LastIndexOfAny(new[] { '\\', '/' });
				new ResourceFileParser(loaded).Parse(folderEnd < 0 ? "." : fileName.Substring(0, folderEnd), fileName);
			}
			catch
			{
				loaded.Dispose();
				throw;
			}
			collection = loaded;
			return true;
		}

		/// <summary>
		/// Adds a resource under an id.
		/// </summary>
		/// <exception cref="ResourceException">The id is taken.</exception>
		public void Add(string resourceId, object resource)
		{
			if (null == resourceId) throw new ArgumentNullException("resourceId");
			if (_resources.ContainsKey(resourceId))
			{
				throw new ResourceException("Resource id '{0}' is already used", resourceId);
			}
			_resources.Add(resourceId, resource);
		}

		/// <summary>
		/// Makes the collection release an object when it is disposed.
		/// </summary>
		public void AddDisposable(IDisposable disposable)
		{
			_disposables.Add(disposable);
		}

		public T Get<T>(string resourceId)
		{
			T resource;
			if (!TryGet(resourceId, out resource))
			{
				throw new ResourceException("There is no resource of type '{0}' and id '{1}'", typeof(T), resourceId);
			}
			return resource;
		}

		public bool TryGet<T>(string resourceId, out T resource)
		{
			object value;
			if (null != resourceId && _resources.TryGetValue(resourceId, out value) && value is T)
			{
				resource = (T)value;
				return true;
			}
			resource = default(T);
			return false;
		}

		/// <summary>
		/// Releases what the collection owns, last added first.
		/// </summary>
		public void Dispose()
		{
			for (int n = _disposables.Count - 1; n >= 0; n--)
			{
				_disposables[n].Dispose();
			}
			_disposables.Clear();
			_resources.Clear();
		}
	}
}
