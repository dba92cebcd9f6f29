using System.Drawing;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Something a canvas draws into: a window's back buffer or a target texture.
	/// </summary>
	public interface IDrawingTarget
	{
		/// <summary>Size of the target's surface in pixels.</summary>
		Size Size { get; }

		/// <summary>Pixel format of the target's surface.</summary>
		PixelFormat Format { get; }

		/// <summary>The surfaces the device renders into: colour and depth.</summary>
		TargetData TargetData { get; }

		/// <summary>Raised when the target's surface has been created.</summary>
		event DrawingTargetEventHandler OnCreateSurface;

		/// <summary>Raised when the target's surface has been destroyed.</summary>
		event DrawingTargetEventHandler OnDestroySurface;

		/// <summary>Raised when the target's surface has changed its size.</summary>
		event DrawingTargetEventHandler OnResizeSurface;
	}
}
