using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Alpha test: a pixel is drawn only when its alpha compares with the reference as the function says.
	/// </summary>
	public sealed class AlphaTest
	{
		/// <summary>Every pixel passes: no alpha test.</summary>
		public static readonly AlphaTest Always = new AlphaTest(D3DCmpFunc.Always, 0);

		public AlphaTest(D3DCmpFunc function, byte reference)
		{
			Function = function;
			Reference = reference;
		}

		public D3DCmpFunc Function { get; private set; }

		public byte Reference { get; private set; }
	}
}
