using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Vortex.Debugging;
using Vortex.Interop;
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Represents static vertex buffer that holds value of object structure
	/// </summary>
	public class VertexBuffer : Resource
	{
		/// <summary>
		/// Constructs vertex buffer
		/// </summary>
		/// <param name="primitiveType">Type of primitives (can't be changed during lifetime of a vertex buffer)</param>
		public VertexBuffer(PrimitiveType primitiveType)
		{
			_primitiveType = primitiveType;
		}

		/// <summary>
		/// Creates vertex buffer of specified size
		/// </summary>
		/// <param name="vertexCount">Vertex buffer size</param>
		/// <remarks>
		/// Size of buffer doesn't depend on number of added vertices. It can be bigger or less than number of vertices
		/// in vertices collection.
		/// </remarks>
		private void CreateBuffer(int vertexCount)
		{
			// The size in bytes is the vertex count times the marshalled size of Vertex2D, e.g.
			// 100 vertices of 20 bytes need 2000 bytes.
			HResult hr = Device.ApiRef.CreateVertexBuffer(
				(UInt32)(vertexCount * Marshal.SizeOf(typeof(Vertex2D))),
				D3DUsage.D3DUSAGE_WRITEONLY, 0, D3DPool.D3DPOOL_DEFAULT, out _vertexBuffer);
			// The default pool is used, so the buffer is lost on device reset and has to be
			// rebuilt afterwards.
			Watcher.Assert(hr, "Create static vertex buffer");
			_vertexCount = vertexCount;
		}

		/// <summary>
		/// Drops existing vertex buffer
		/// </summary>
		private void DropBuffer()
		{
			// Calling this more than once is harmless, because it only acts while a buffer exists.
			if (null != _vertexBuffer)
			{
				_vertexBuffer.Dispose();
				_vertexBuffer = null;
				_vertexCount = 0;
			}
		}

		/// <summary>
		/// Calculates number of primitives rendered by all vertices in buffer
		/// </summary>
		/// <returns>Number of primitives rendered by all vertices in buffer</returns>
		private int GetPrimitiveCount()
		{
			return BufferedVertexStream.CalculatePrimitiveCount(_primitiveType, _vertexCount);
		}

		/// <summary>
		/// Frees resources allocated for resource object
		/// </summary>
		/// <remarks>
		/// Must be overriden in all derived classes to release resources rooted in those classes.
		/// Overriding method in derived class MUST always call base class implementation of the method
		/// to free resources in proper order.
		/// </remarks>
		protected override void FreeData()
		{
			DropBuffer();
		}

		/// <summary>
		/// Performs necessary "before-taken-away" operations before this resource is taken away from you
		/// </summary>
		protected override void BeforeDeviceReset()
		{
			// Buffers in the default pool must be released before the device is reset.
			DropBuffer();
		}

		/// <summary>
		/// Performs necessary "one-came-back" operations after this resource is returned
		/// </summary>
		protected override void AfterDeviceReset()
		{
			// The buffer is rebuilt from the kept vertex list, which holds its own copy of the
			// data.
			Update();
		}

		/// <summary>
		/// Direct3D vertex buffer reference (API representation)
		/// </summary>
		internal Direct3DVertexBuffer9 ApiRef
		{
			get { return _vertexBuffer; }
		}

		/// <summary>
		/// Type of primitive that this buffer holds
		/// </summary>
		public PrimitiveType PrimitiveType
		{
			get { return _primitiveType; }
		}

		/// <summary>
		/// Collection of array structure values
		/// </summary>
		public List<Vertex2D> Vertices
		{
			// Changes to this list do not reach the GPU until Update is called.
			get { return _vertices; }
		}

		/// <summary>
		/// Size of a single element of vertex array in bytes
		/// </summary>
		public int VertexSize
		{
			get { return Marshal.SizeOf(typeof(Vertex2D)); }
		}

		/// <summary>
		/// Size of vertex buffer
		/// </summary>
		public int VertexCount
		{
			// This is the size of the buffer as it was last created, not the current number of
			// entries in Vertices.
			get { return _vertexCount; }
		}

		/// <summary>
		/// Updates vertex buffer from collection of objects
		/// </summary>
		public unsafe void Update()
		{
			// recreate buffer
			DropBuffer();
			// When the list is empty no buffer is created, and VertexCount stays 0.
			if (Vertices.Count > 0)
			{
				CreateBuffer(Vertices.Count);
				// fill buffer
				int size = VertexSize * VertexCount;
				void* dataptr = null;
				// No lock flags: discard is only for dynamic buffers, and this one was just created
				// and is filled in full.
				HResult hr = _vertexBuffer.Lock(0, (UInt32)size, out dataptr, 0);
				Watcher.Assert(hr, "Lock static vertex buffer");
				Vertex2D* buffer = (Vertex2D*)dataptr;
				for (int i = 0; i < _vertexCount; i++)
				{
					// Each vertex is copied one by one into the locked memory, which holds exactly
					// _vertexCount entries.
					buffer[i] = _vertices[i];
				}
				_vertexBuffer.Unlock();
			}
		}

		/// <summary>
		/// Adds collection of array structure values
		/// </summary>
		/// <typeparam name="O">Type of object in collection</typeparam>
		/// <param name="obj">Object to add</param>
		/// <param name="converter">Converter from source object type to vertex type</param>
		public void AddObject<O>(O obj, VertexConverter<O> converter)
		{
			if (null == converter)
			{
				throw new ArgumentNullException("converter");
			}
			// The converter may return several vertices for a single object.
			Vertices.AddRange(converter(obj));
		}

		/// <summary>
		/// Adds collection of array structure values
		/// </summary>
		/// <typeparam name="O">Type of object in collection</typeparam>
		/// <param name="objs">Collection of object to add</param>
		/// <param name="converter">Converter from source object type to vertex type</param>
		public void AddObjects<O>(O[] objs, VertexConverter<O> converter)
		{
			if (null == objs)
			{
				throw new ArgumentNullException("objs");
			}
			if (null == converter)
			{
				throw new ArgumentNullException("converter");
			}
			for (int i = 0; i < objs.Length; i++)
			{
				Vertices.AddRange(converter(objs[i]));
			}
		}

		/// <summary>
		/// Adds collection of array structure values
		/// </summary>
		/// <typeparam name="O">Type of object in collection</typeparam>
		/// <param name="objs">Collection of object to add</param>
		/// <param name="converter">Converter from source object type to vertex type</param>
		public void AddObjects<O>(IEnumerable<O> objs, VertexConverter<O> converter)
		{
			if (null == objs)
			{
				throw new ArgumentNullException("objs");
			}
			if (null == converter)
			{
				throw new ArgumentNullException("converter");
			}
			foreach (O item in objs)
			{
				Vertices.AddRange(converter(item));
			}
		}

		/// <summary>
		/// Vertex buffer reference
		/// </summary>
		private Direct3DVertexBuffer9 _vertexBuffer;

		/// <summary>
		/// Type of primitive stored in this buffer
		/// </summary>
		private PrimitiveType _primitiveType;

		/// <summary>
		/// Size of the currently created vertex buffer
		/// </summary>
		private int _vertexCount;

		/// <summary>
		/// Collection of vertices that will be copied to vertex buffer on update
		/// </summary>
		private List<Vertex2D> _vertices = new List<Vertex2D>();
	}
}
