using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// How drawn colours combine with the target's: source factor, destination factor and operation.
	/// </summary>
	public sealed class Blending
	{
		/// <summary>Alpha blending: source over destination by the source alpha.</summary>
		public static readonly Blending Normal = new Blending(D3DBlend.SrcAlpha, D3DBlend.InvSrcAlpha, BlendOperation.Add);

		public Blending(D3DBlend source, D3DBlend destination, BlendOperation operation)
		{
			Source = source;
			Destination = destination;
			Operation = operation;
		}

		public D3DBlend Source { get; private set; }

		public D3DBlend Destination { get; private set; }

		public BlendOperation Operation { get; private set; }
	}
}
