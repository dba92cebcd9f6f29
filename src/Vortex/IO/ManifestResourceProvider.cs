using System.IO;
using System.Reflection;

namespace Vortex.IO
{
	/// <summary>
	/// Provides acesss to manifest recources. In that type of resource provider is used for
	/// embedded resource opening, without namespaces classification.
	/// </summary>
	internal class ManifestResourceProvider : IResourceProvider
	{
		private Assembly _assembly;
		private string _fileName;

		public ManifestResourceProvider(Assembly assembly, string fileName)
		{
			_assembly = assembly;
			_fileName = fileName;
		}

		#region IResourceProvider Members

		public System.IO.Stream OpenStream()
		{
			// Returns null when the assembly has no resource with that exact manifest name. The
			// name has to be fully qualified.
			return _assembly.GetManifestResourceStream(_fileName);
		}

		#endregion
	}
}
