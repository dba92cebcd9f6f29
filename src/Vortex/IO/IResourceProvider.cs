using System.IO;

namespace Vortex.IO
{
	/// <summary>
	/// Gives read access to the content of one resource.
	/// </summary>
	internal interface IResourceProvider
	{
		/// <summary>
		/// Opens a new stream over the resource; the caller disposes it.
		/// </summary>
		Stream OpenStream();
	}
}
