/*
 * Wraps a native handle as a read-only value exposed through Handle.
 */
using System;

namespace Vortex.Drawing
{
	struct ShaderParam
	{
		IntPtr _handle;

		public IntPtr Handle
		{
			get
			{
				return _handle;
			}
		}

		public ShaderParam( IntPtr handle )
		{
			_handle = handle;
		}
	}
}
