using Vortex.Interop.Direct3D;

namespace Vortex.Drawing.Performance
{
	/// <summary>
	/// A part of the drawing device that works on the Direct3D device directly and follows its resets.
	/// </summary>
	internal abstract class Component
	{
		protected DrawingDevice Device { get; private set; }
		protected readonly Direct3DDevice9 _d3dDevice;

		protected Component(DrawingDevice device)
		{
			Device = device;
			_d3dDevice = device.ApiRef;
			device.BeforeReset += delegate { BeforeDeviceReset(); };
			device.AfterReset += delegate { AfterDeviceReset(); };
		}

		/// <summary>
		/// Releases the device data of this component.
		/// </summary>
		public abstract void Destroy();

		protected abstract void BeforeDeviceReset();

		protected abstract void AfterDeviceReset();
	}
}
