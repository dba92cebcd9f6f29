/*
 * Read-only pair of color and depth surfaces, fixed when internal code constructs it.
 */
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	public sealed class TargetData
	{
		private Direct3DSurface9 _backBuffer;
		private Direct3DSurface9 _zBuffer;

		internal TargetData(Direct3DSurface9 backBuffer, Direct3DSurface9 zBuffer)
		{
			_backBuffer = backBuffer;
			_zBuffer = zBuffer;
		}

		internal Direct3DSurface9 BackBuffer
		{
			get { return _backBuffer; }
		}

		/// <summary>
		/// Null when the texture has neither its own nor a shared depth buffer.
		/// </summary>
		internal Direct3DSurface9 ZBuffer
		{
			get { return _zBuffer; }
		}
	}
}
