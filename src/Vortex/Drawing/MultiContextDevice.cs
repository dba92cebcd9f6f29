using System;
using Vortex.Interop;

namespace Vortex.Drawing
{
	/// <summary>
	/// Provides drawing contex for several target windows
	/// </summary>
	public class MultiContextDevice : DrawingDevice
	{
		/// <summary>
		/// Initializes the device to draw to target window. Window cannot be changed for this instance.
		/// Instead use CreateContext for different target windows.
		/// </summary>
		/// <param name="windowHandle">Primary device window. (Primary device is used to initall (create) Direct3D Device
		/// and maintain resource creation</param>
		public MultiContextDevice( IntPtr windowHandle ) :
			base( windowHandle, 1, 1 , false, false)
		{
		}
		
		/// <summary>
		/// Creates drawing context. 
		/// NOTE: All primary context parameters such as active or fullscreen are ignored for not primary contexts.
		///       Also their depthbuffer is ignored and FrameBufferFormat is set to X8B8G8R8
		/// </summary>
		/// <param name="targetWindowHandle">HWND of an existing window</param>
		/// <returns>Returns newly constructed DrawingContext instance</returns>
		public DrawingContext CreateContext( IntPtr targetWindowHandle )
		{
			// An empty size is passed through; the context decides what size to use.
			return new DrawingContext( targetWindowHandle, System.Drawing.Size.Empty, 
			                           false );
		}
		public DrawingContext CreateContext( IntPtr targetWindowHandle, Boolean createZBuffer )
		{
			return new DrawingContext( targetWindowHandle, System.Drawing.Size.Empty, 
			                           createZBuffer );
		}
		public DrawingContext CreateContext( IntPtr targetWindowHandle, System.Drawing.Size size )
		{
			return new DrawingContext( targetWindowHandle, size, 
			                           false );
		}
		public DrawingContext CreateContext( IntPtr targetWindowHandle, System.Drawing.Size size, Boolean createZBuffer )
		{
			return new DrawingContext( targetWindowHandle, size, 
			                           createZBuffer );
		}
	}
}
