using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Use of the depth buffer: whether drawing is tested against it and writes to it.
	/// </summary>
	public sealed class ZEffect
	{
		/// <summary>No depth test and no depth writes.</summary>
		public static readonly ZEffect None = new ZEffect(false, false, D3DCmpFunc.Always);

		public ZEffect(bool test, bool write, D3DCmpFunc function)
		{
			Test = test;
			Write = write;
			Function = function;
		}

		public bool Test { get; private set; }

		public bool Write { get; private set; }

		public D3DCmpFunc Function { get; private set; }
	}
}
