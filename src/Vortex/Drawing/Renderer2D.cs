using System.Drawing;
using Vortex.Drawing.Performance;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Draws for every canvas of a device: it gathers the canvases' geometry into batches of one
	/// vertex stream, and before a batch changes canvas, target, texture or canvas states it draws
	/// what was gathered and applies the new ones to the device.
	/// </summary>
	internal sealed class Renderer2D
	{
		private readonly DrawingDevice _device;
		private BufferedVertexStream _stream;
		private Canvas2D _canvas;
		private Direct3DSurface9 _renderTarget;
		private readonly BaseTexture[] _textures = new BaseTexture[CanvasStates.MAX_TEXTURE_COUNT];
		private VertexShader _vertexShader;
		private PixelShader _pixelShader;

		public Renderer2D(DrawingDevice device)
		{
			_device = device;
		}

		/// <summary>
		/// Gets the device this renderer draws with.
		/// </summary>
		public DrawingDevice Device
		{
			get { return _device; }
		}

		/// <summary>
		/// Creates the vertex stream and loads the built-in line strokes and fonts.
		/// </summary>
		public void Initialize()
		{
			_stream = new BufferedVertexStream(_device);
			Canvas2D.LoadLineStrokes();
			SpriteFont.LoadGlobals();
		}

		public void BeginScene()
		{
			// Targets and states are set anew in every scene.
			_canvas = null;
			_renderTarget = null;
			_stream.Open();
		}

		public void EndScene()
		{
			_stream.Close();
		}

		/// <summary>
		/// Draws the geometry gathered so far.
		/// </summary>
		public void Flush()
		{
			_stream.Flush();
		}

		/// <summary>
		/// Makes the canvas current, keeping the current texture.
		/// </summary>
		public void SetCanvas(Canvas2D canvas)
		{
			SetCanvas(canvas, _textures[CanvasStates.PRIMARY_TEXTURE_INDEX]);
		}

		/// <summary>
		/// Makes the canvas current with a texture in the first sampler: what was gathered for
		/// another canvas, target, texture or other states is drawn first.
		/// </summary>
		public void SetCanvas(Canvas2D canvas, BaseTexture texture)
		{
			TargetData targetData = canvas.Target.TargetData;
			bool targetChanged = canvas != _canvas || targetData.BackBuffer != _renderTarget;
			if (targetChanged || canvas.HasStateChanges || texture != _textures[CanvasStates.PRIMARY_TEXTURE_INDEX])
			{
				Flush();
				if (targetChanged)
				{
					_device.ApiRef.SetRenderTarget(0, targetData.BackBuffer);
					_device.ApiRef.SetDepthStencilSurface(targetData.ZBuffer);
					_renderTarget = targetData.BackBuffer;
					_canvas = canvas;
					canvas.StateChanges = CanvasStateChanges.All;
				}
				ApplyStates(canvas.States, canvas.StateChanges);
				canvas.StateChanges = CanvasStateChanges.None;
				if (texture != _textures[CanvasStates.PRIMARY_TEXTURE_INDEX])
				{
					SetTexture(CanvasStates.PRIMARY_TEXTURE_INDEX, texture);
				}
			}
		}

		private void ApplyStates(CanvasStates states, CanvasStateChanges changes)
		{
			Direct3DDevice9 api = _device.ApiRef;
			if ((changes & CanvasStateChanges.Blending) != 0)
			{
				Blending blending = states.Blending;
				api.SetRenderState(D3DRenderState.AlphaBlendEnable, null != blending ? 1u : 0u);
				if (null != blending)
				{
					api.SetRenderState(D3DRenderState.SrcBlend, (uint)blending.Source);
					api.SetRenderState(D3DRenderState.DestBlend, (uint)blending.Destination);
					api.SetRenderState(D3DRenderState.BlendOp, (uint)blending.Operation);
				}
			}
			if ((changes & CanvasStateChanges.AlphaTest) != 0)
			{
				AlphaTest alphaTest = states.AlphaTest;
				bool enabled = null != alphaTest && alphaTest.Function != D3DCmpFunc.Always;
				api.SetRenderState(D3DRenderState.AlphaTestEnable, enabled ? 1u : 0u);
				if (enabled)
				{
					api.SetRenderState(D3DRenderState.AlphaFunc, (uint)alphaTest.Function);
					api.SetRenderState(D3DRenderState.AlphaRef, alphaTest.Reference);
				}
			}
			if ((changes & CanvasStateChanges.ZEffect) != 0)
			{
				ZEffect zEffect = states.ZEffect;
				api.SetRenderState(D3DRenderState.ZEnable, null != zEffect && zEffect.Test ? 1u : 0u);
				api.SetRenderState(D3DRenderState.ZWriteEnable, null != zEffect && zEffect.Write ? 1u : 0u);
				if (null != zEffect) api.SetRenderState(D3DRenderState.ZFunc, (uint)zEffect.Function);
			}
			if ((changes & CanvasStateChanges.Clipping) != 0)
			{
				Clipping clipping = states.Clipping;
				api.SetRenderState(D3DRenderState.ScissorTestEnable, null != clipping ? 1u : 0u);
				if (null != clipping)
				{
					Rect rect = clipping.ClippingRect;
					api.SetScissorRect(Rectangle.FromLTRB((int)rect.Left, (int)rect.Top, (int)rect.Right, (int)rect.Bottom));
				}
			}
			if ((changes & CanvasStateChanges.VertexShader) != 0)
			{
				_vertexShader = states.VertexShader;
				api.SetVertexShader(null != _vertexShader ? _vertexShader.Handle : null);
				if (null != _vertexShader) _vertexShader.Params.UploadConstants();
			}
			if ((changes & CanvasStateChanges.PixelShader) != 0)
			{
				_pixelShader = states.PixelShader;
				api.SetPixelShader(null != _pixelShader ? _pixelShader.Handle : null);
				if (null != _pixelShader) _pixelShader.Params.UploadConstants();
			}
			// The first sampler takes the texture of each draw; the others take the canvas's.
			for (int index = CanvasStates.BRUSH_TEXTURE_INDEX; index < CanvasStates.MAX_TEXTURE_COUNT; index++)
			{
				if ((changes & (CanvasStateChanges)((int)CanvasStateChanges.Texture0 << index)) != 0)
				{
					SetTexture(index, states.Textures[index]);
				}
			}
		}

		private void SetTexture(int index, BaseTexture texture)
		{
			_textures[index] = texture;
			_device.ApiRef.SetTexture((uint)index, null != texture ? texture.ApiRef : null);
			if (null != texture)
			{
				_device.ApiRef.SetSamplerState((uint)index, D3DSamplerState.MinFilter, (uint)texture.Options.Filter);
				_device.ApiRef.SetSamplerState((uint)index, D3DSamplerState.MagFilter, (uint)texture.Options.Filter);
			}
		}

		/// <summary>
		/// Gives room for a fragment's vertices and indices in the current batch.
		/// </summary>
		public void AllocateFragment(VertexFragment fragment, out FragmentLocation location)
		{
			_stream.AllocateFragment(fragment, out location);
		}

		/// <summary>
		/// Draws a vertex buffer with a transform and a colour tint, after what was gathered.
		/// </summary>
		public unsafe void DrawVertexBuffer(VertexBuffer buffer, Transform2D transform, ColorU colorTint)
		{
			Flush();
			Direct3DDevice9 api = _device.ApiRef;
			Matrix world = new Matrix
			{
				M11 = transform.M11, M12 = transform.M21, M21 = transform.M12, M22 = transform.M22,
				M33 = 1, M41 = transform.TX, M42 = transform.TY, M44 = 1
			};
			api.SetTransform(D3DTransformState.World, &world.M11);
			api.SetRenderState(D3DRenderState.TextureFactor, (uint)colorTint);
			api.SetStreamSource(0, buffer.ApiRef, 0, (uint)buffer.VertexSize);

			int primitiveCount = BufferedVertexStream.CalculatePrimitiveCount(buffer.PrimitiveType, buffer.VertexCount);
			api.DrawPrimitive(buffer.PrimitiveType, 0, (uint)primitiveCount);
			_device.PerfMonitor.AddCounter(DeviceCounter.VerticesDrawn, buffer.VertexCount);
			_device.PerfMonitor.AddCounter(DeviceCounter.PrimitivesDrawn, primitiveCount);
			_device.PerfMonitor.AddCounter(DeviceCounter.BatchesRendered);

			// The batches that follow are transformed already and not tinted.
			world = new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };
			api.SetTransform(D3DTransformState.World, &world.M11);
			api.SetRenderState(D3DRenderState.TextureFactor, (uint)ColorU.Blank);
			_stream.Open();
		}

		/// <summary>
		/// Tells whether new constants of a shader go to the device now: they do when the shader
		/// is in use, after what was gathered with the old ones is drawn.
		/// </summary>
		public bool ShaderParametersChanged(Shader shader)
		{
			if (null != shader && (shader == _vertexShader || shader == _pixelShader))
			{
				Flush();
				return true;
			}
			return false;
		}
	}
}
