/*
 * Creates and owns one Direct3D 9 device for a window, reads the adapter's capabilities into Info,
 * and brackets each frame while timing it. The constructor runs in a fixed order: publish the
 * instance as Current, create the library, build the primary context, read the capabilities,
 * create the device, then create the 2D renderer and tell the primary context the device exists.
 * BeginScene and EndScene wrap a frame, resetting and timing the performance monitor and
 * forwarding to the renderer. TryReset rebuilds the device from the primary context's present
 * parameters, raising BeforeReset and AfterReset around the reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.Resources;
using Vortex.Debugging;
using Vortex.Drawing.Performance;

namespace Vortex.Drawing
{
	/// <summary>
	/// Basic class for all kind of DrawingDevices.
	/// </summary>
	public abstract class DrawingDevice : IDisposable
	{
		#region Fields
		/// <summary>
		/// Created first in the constructor; capability queries and device creation both go through
		/// it, always on adapter 0.
		/// </summary>
		protected Direct3DLibrary9 _library;
		/// <summary>
		/// Filled by reference in Initialize; every frame, reset and ApiRef call uses it
		/// afterwards.
		/// </summary>
		protected Direct3DDevice9 _device;

		/// <summary>
		/// A window to which this device was first bound in constructor
		/// </summary>
		protected IntPtr _windowHandle;
		
		/// <summary>
		/// Primary drawing context. It is used for creating device and defines device back buffer size.
		/// Normally you cannot change back buffer or depth buffer when Direct3DDevice is created, 
		/// but some times you may want to use different overall back buffer size.
		/// </summary>
		protected PrimaryDrawingContext _primaryDrawingContext;

		/// <summary>
		/// Built only after the device exists, because it is given this instance to work with.
		/// </summary>
		private Renderer2D _renderer;

		/// <summary>
		/// Filled and emptied through RegisterResource and UnregisterResource.
		/// </summary>
		private List< Resource > _resources = new List< Resource >();
		
		private PerformanceMonitor _perfMonitor = new PerformanceMonitor();
		private DrawingDeviceInfo _info = new DrawingDeviceInfo();

		#endregion

		/*
		 * Saves the current DrawingDevice instance
		 */
		protected DrawingDevice( IntPtr windowHandle, int bufferWidth, int bufferHeight, bool fullScreen, bool verticalSync )
		{ 
			// The returned scope nests all log output of the construction steps under one heading
			// until it is disposed.
			using ( Log.ImportantUp( "Initializing DrawingDevice" ) )
			{
				// Assigned before any other step, so anything that reads DrawingDevice.Current
				// during the rest of construction already gets this instance; constructing another
				// device replaces it.
				Current = this;
				_windowHandle = windowHandle;
				
				_library = new Direct3DLibrary9();

				_primaryDrawingContext = new PrimaryDrawingContext( windowHandle, 
				                                                    bufferWidth, bufferHeight, 
				                                                    fullScreen, verticalSync );
				
				// Uses only the library, not the device, so it can run before the device exists.
				ObtainDeviceInformation();
				// Needs the primary context for present parameters, which is why the context is
				// built first.
				Initialize();

				_renderer = new Renderer2D( this );
				_renderer.Initialize();
				_primaryDrawingContext.OnCreateDevice();
			}
		}

		/// <summary>
		/// Tries three creation modes in order: pure hardware vertex processing, then hardware
		/// vertex processing, then software vertex processing. Each attempt runs only if the one
		/// before it failed, and each success is logged with the mode that worked.
		/// </summary>
		private void Initialize()
		{
			HResult result;
			PresentParameters parameters;

			// One set of present parameters is prepared and passed by reference to every attempt
			// below.
			_primaryDrawingContext.PreparePresentParameters( out parameters );

			result = _library.CreateDevice( 0, D3DDeviceType.Hardware, 
			                                _windowHandle, D3DDeviceCreateFlags.Pure_HardwareVp, 
			                                ref parameters, ref _device );

			if ( result.IsFailed )
			{
				result = _library.CreateDevice( 0, D3DDeviceType.Hardware,
				                                _windowHandle, D3DDeviceCreateFlags.HardwareVertexProccessing,
				                                ref parameters, ref _device );
				
				if ( result.IsFailed )
				{
					Log.Warning( "Direct3DDevice doesn't support hardware vertex processing" );

					result = _library.CreateDevice( 0, D3DDeviceType.Hardware,
					                                _windowHandle, D3DDeviceCreateFlags.SoftwareVertexProcessing,
					                                ref parameters, ref _device );

					if ( result.IsSuccess )
					{
						Log.Success( "Direct3DDevice with software vertex processing was successfully created" );
					}
					else
					{
						// Reached only when all three creation attempts have failed.
						Watcher.Crush( "Unable to create Direct3DDevice with HAL" );
					}
				}
				else
				{
					Log.Success( "Direct3DDevice with hardware vertex processing was successfully created" );
				}
			}
			else
			{
				Log.Success( "Pure Direct3DDevice was successfully created" );
			}
		}

		/// <summary>
		/// Obtains device information (such as max texture size, max texture repeat, max draw primitives count)
		/// and translates it to more abstract information which can be found in Info member.
		/// </summary>
		private void ObtainDeviceInformation()
		{
			D3DCaps deviceCaps = default( D3DCaps );
			D3DAdapterIdentifier adapterIdentifier = default( D3DAdapterIdentifier );

			var result = _library.GetDeviceCaps( 0, ref deviceCaps );
			Watcher.Assert( result, "Getting device caps" );

			result = _library.GetAdapterIdentifier( 0, ref adapterIdentifier );
			Watcher.Assert( result, "Getting adapter identifier" );

			_info.AdapterName = adapterIdentifier.AdapterName;
			_info.DriverName = adapterIdentifier.DriverName;
			// True when the PureDeviceSupport bit is set in DevCaps.
			_info.PureDeviceSupported = 0 != ( deviceCaps.DevCaps & DeviceCapabilities.PureDeviceSupport );
			_info.MaxTextureWidth = ( int ) deviceCaps.MaxTextureWidth;
			_info.MaxTextureHeight = ( int ) deviceCaps.MaxTextureHeight;
			_info.MaxTextureRepeat = ( int ) deviceCaps.MaxTextureRepeat;
			_info.MaxTextureAspectRatio = ( int ) deviceCaps.MaxTextureAspectRatio;
			_info.MaxDrawPrimitiveCount = ( int ) deviceCaps.MaxDrawPrimitive;

			// With POW2 clear, any size is allowed (NonPow2). With POW2 and NonPow2Conditional
			// both set, the result is NonPow2Conditional. With POW2 set alone, the result is
			// Pow2Only.
			if ( 0 != ( deviceCaps.TextureCaps & TextureOpCaps.POW2 ) )
			{
				// Pow2 texture size is required
				if ( 0 != ( deviceCaps.TextureCaps & TextureOpCaps.NonPow2Conditional ) )
				{
					// subset of hwd is supported
					_info.TextureSizeOptions = TextureSizeOptions.NonPow2Conditional;
				}
				else
				{
					// Only pow2
					_info.TextureSizeOptions = TextureSizeOptions.Pow2Only;
				}
			}
			else
			{
				// NON pow2 texture options are supported
				_info.TextureSizeOptions = TextureSizeOptions.NonPow2;
			}
			
			_info.SquareTexturesOnly = 0 != ( deviceCaps.TextureCaps & TextureOpCaps.SquareOnly );
			
			using ( Log.ImportantUp( "Device Information" ) )
			{
				Log.Trace( "Adapter: {0}", _info.AdapterName );
				Log.Trace( "Driver: {0}", _info.DriverName );
				Log.Trace( "Supports Pure Device: {0}", _info.PureDeviceSupported ? "Yes" : "No" );
				Log.Trace( "Max Texture Size: {0}x{1}", _info.MaxTextureWidth, _info.MaxTextureHeight );
				Log.Trace( "Max Texture Repeat: {0}", _info.MaxTextureRepeat );
				Log.Trace( "Max Texture Aspect Ratio: {0}", _info.MaxTextureAspectRatio );
				Log.Trace( "Texture Size Options: {0}", _info.TextureSizeOptions );
				Log.Trace( "Square Textures Only: {0}", _info.SquareTexturesOnly ? "Yes" : "No" );
			}
		}
		
		/// <summary>
		/// Handlers of BeforeReset run before the device is reset and handlers of AfterReset run
		/// after it. The present parameters are rebuilt from the primary context, so its current
		/// settings are the ones applied.
		/// </summary>
		private void DoReset()
		{
			if ( null != BeforeReset ) BeforeReset( this );

			PresentParameters parameters;
			_primaryDrawingContext.PreparePresentParameters( out parameters );

			var r = _device.Reset( ref parameters );
			Watcher.AssertCritical( r, "Reset device" );

			Log.Trace( "Direct3DDevice9 was reset successfully." );

			if ( null != AfterReset ) AfterReset( this );
		}

		#region Public Methods
		/// <summary>
		/// Returns true after a reset when the cooperative-level test succeeds or reports
		/// DeviceNotReset. Any other result leaves the device untouched and returns false, so the
		/// caller can try again later.
		/// </summary>
		public bool TryReset()
		{
			var r = _device.TestCooperativeLevel();

			// If device is ready or device is up but not reset then reset it
			if ( r.IsSuccess || r == HResult.D3DError_DeviceNotReset )
			{
				DoReset();

				return true;
			}
			else
			{
				return false;
			}
		}
		public bool BeginScene()
		{
			// The && short-circuits, so the device's BeginScene is called only when the
			// cooperative-level test succeeds. When false is returned, nothing was started and
			// EndScene should not be called.
			if ( _device.TestCooperativeLevel().IsSuccess &&
			      _device.BeginScene().IsSuccess )
			{
				// Cleared at the start of each frame, so the monitor's figures cover only this
				// frame.
				_perfMonitor.Reset();
				
				_perfMonitor.StartTimer( DeviceTimer.Frame );
				
				_renderer.BeginScene();
				
				return true;
			}

			return false;
		}
		/// <summary>
		/// Does its work unconditionally, so it should follow only a BeginScene that returned true.
		/// The renderer ends before the frame timer stops, so its final work counts toward the
		/// frame time.
		/// </summary>
		public void EndScene()
		{
			_renderer.EndScene();

			_perfMonitor.StopTimer( DeviceTimer.Frame );
			
			_device.EndScene();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Available texture memory in MB
		/// </summary>
		public int AvailableTextureMemory
		{
			get
			{
				// Converts bytes to whole megabytes by integer division, dropping any remainder.
				// For example, 268,435,456 bytes gives 256.
				return ( int ) ( _device.GetAvailableTextureMem() / 1024 / 1024 );
			}
		}

		public PerformanceMonitor PerfMonitor
		{
			get
			{
				return _perfMonitor;
			}
		}

		public DrawingDeviceInfo Info
		{
			get
			{
				return _info;
			}
		}
		#endregion
		
		#region Events
		public event DeviceEventHandler BeforeReset;
		public event DeviceEventHandler AfterReset;
		#endregion

		#region Internals
		internal void RegisterResource( Resource resource )
		{
			// A resource added twice appears twice in the list.
			_resources.Add( resource );
		}
		internal void UnregisterResource( Resource resource )
		{
			// Removes only the first matching entry and does nothing if the resource is absent.
			_resources.Remove( resource );
		}
		#endregion

		#region Protected Properties
		protected internal Direct3DDevice9 ApiRef
		{
			get
			{
				return _device;
			}
		}

		internal Renderer2D Renderer
		{
			get
			{
				return _renderer;
			}
		}
		#endregion

		#region  CLASS Flyweight pattern
		/// <summary>
		/// Set in the constructor to the most recently constructed device.
		/// </summary>
		public static DrawingDevice Current { get; private set; }
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			// Releases only the Canvas2D line strokes.
			Canvas2D.FreeLineStrokes();
		}
		#endregion
	}
}
