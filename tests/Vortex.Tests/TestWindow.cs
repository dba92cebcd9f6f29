/*
 * Wraps a shown WinForms form and a SingleContextDevice created on its handle. It gives tests a
 * canvas, the performance counters, one-frame drawing and pixel readback from a texture's surface.
 * The assembly attribute turns off parallel test runs, so tests never open windows and devices at
 * the same time.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Vortex.Drawing;
using Vortex.Drawing.Performance;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vortex.Tests
{
	/// <summary>
	/// A real window under Xvfb with a SingleContextDevice on it.
	/// </summary>
	public sealed class TestWindow : IDisposable
	{
		public readonly Form Form;
		public readonly SingleContextDevice Device;

		public TestWindow(int width = 160, int height = 120)
		{
			Form = new Form { ClientSize = new Size(width, height), ShowInTaskbar = false };
			Form.Show();
			// Pending messages from Show are processed before the device is created on
			// Form.Handle.
			Application.DoEvents();
			Device = new SingleContextDevice(Form.Handle);
		}

		public Canvas2D Canvas
		{
			get { return Device.Context.Canvas; }
		}

		public int this[DeviceCounter counter]
		{
			get { return Device.PerfMonitor[counter]; }
		}

		/// <summary>
		/// Draws one frame.
		/// </summary>
		public void Frame(Action<Canvas2D> draw)
		{
			// BeginScene must succeed. If draw throws, EndScene is not reached.
			Assert.True(Device.BeginScene());
			draw(Canvas);
			Device.EndScene();
		}

		/// <summary>
		/// The surface a texture keeps its pixels in.
		/// </summary>
		public static Surface SurfaceOf(BaseTexture texture)
		{
			// Reads BaseTexture's private "_surface" field by reflection. If no such field exists,
			// GetField returns null and this line throws.
			return (Surface)typeof(BaseTexture).GetField("_surface", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(texture);
		}

		public static Color Pixel(Surface surface, int x, int y)
		{
			// Every call converts the whole surface to a bitmap and disposes it after reading one
			// pixel.
			using (Bitmap bitmap = surface.ToBitmap())
			{
				return bitmap.GetPixel(x, y);
			}
		}

		public void Dispose()
		{
			// The device goes first, before the form whose handle it was created on.
			Device.Dispose();
			Form.Dispose();
		}
	}
}
