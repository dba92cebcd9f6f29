using System;

namespace Vortex.Drawing
{
	/// <summary>
	/// Something that holds data of the drawing device (textures, surfaces, buffers, shaders). It
	/// belongs to the device that is current when it is created, follows that device's resets and
	/// frees its data when disposed.
	/// </summary>
	public abstract class Resource : IDisposable
	{
		private readonly DrawingDevice _device;
		private bool _disposed;

		protected Resource()
		{
			_device = DrawingDevice.Current;
			if (null == _device) throw new InvalidOperationException("A drawing device should be created before its resources");

			_device.RegisterResource(this);
			_device.BeforeReset += OnBeforeReset;
			_device.AfterReset += OnAfterReset;
		}

		/// <summary>
		/// Gets the device this resource belongs to.
		/// </summary>
		public DrawingDevice Device
		{
			get { return _device; }
		}

		/// <summary>
		/// Frees the device data of this resource.
		/// </summary>
		protected virtual void FreeData()
		{
		}

		/// <summary>
		/// Called before the device resets: data that does not survive a reset is freed here.
		/// </summary>
		protected virtual void BeforeDeviceReset()
		{
		}

		/// <summary>
		/// Called after the device has reset: the data freed before it is created again here.
		/// </summary>
		protected virtual void AfterDeviceReset()
		{
		}

		private void OnBeforeReset(DrawingDevice device)
		{
			BeforeDeviceReset();
		}

		private void OnAfterReset(DrawingDevice device)
		{
			AfterDeviceReset();
		}

		public virtual void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				_device.BeforeReset -= OnBeforeReset;
				_device.AfterReset -= OnAfterReset;
				_device.UnregisterResource(this);
				FreeData();
			}
		}
	}
}
