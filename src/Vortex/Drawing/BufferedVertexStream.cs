using System;
using System.Runtime.InteropServices;
using Vortex.Drawing.Performance;
using Vortex.Interop;
using Vortex.Interop.Direct3D;
using Vortex.Debugging;

namespace Vortex.Drawing
{
    /// <summary>
    ///  Represents primitive stream for 2D drawing
    /// </summary>
    internal class BufferedVertexStream : Component
    {
        private Direct3DVertexBuffer9 _vertexBuffer;               // vertex buffer object
        private Direct3DIndexBuffer9 _indexBuffer;                 // index buffer object
        private Direct3DVertexDeclaration9 _vertexDeclaration;     // vertex format
        private IntPtr _vertexDataPtr;                             // pointer to vertex data buffer
        private IntPtr _indexDataPtr;                              // pointer to index data buffer
        private PrimitiveType _primitiveType;                      // type of current batch (PointList, LineList.TriangleList, ...)
        private int _vertexCount;                                  // allocated vertex count
        private int _indexCount;                                   // allocated index cound
        private bool _batchIsOpened;                               // open/closed batch

        /// <summary>
        ///  Initializes new instance of primitive stream
        /// </summary>
        /// <param name="device">instance of DrawingDevice</param>
        public BufferedVertexStream(DrawingDevice device) : base(device)
        {
            this._maxVertexCount = 64 * 512;                             // Well, 32768 vertices should be enough for everybody
            // 32768 vertices give 65536 indices, which at 2 bytes each is a 131072-byte index
            // buffer. Every vertex position stays below 65536, so it fits a ushort index.
            this._maxIndexCount = this._maxVertexCount * 2;                      // Need to allocate twice indices, because vertices are 32-bit (16:16) whereas indices are 16-bit

            // Shows size of vertex element (for comparing with size of ints, powers of two etc.)
            Log.Details("Size of VertexElement is " + Marshal.SizeOf(typeof (D3DVertexElement)));

            // Create vertex declaration after device created
            var hr = device.ApiRef.CreateVertexDeclaration(Vertex2D.DeclarationElements, ref this._vertexDeclaration);
            Watcher.AssertCritical(hr, "Create primary vertex declaration");

            // Allocate memory for vertices and indices
            this._vertexDataPtr = Marshal.AllocHGlobal(this._maxVertexCount * Marshal.SizeOf(typeof (Vertex2D)));
            // These system-memory buffers are where callers write through AllocateFragment
            // pointers. They are separate from the GPU buffers, so they survive a device reset,
            // and CopyData uploads them per batch.
            this._indexDataPtr = Marshal.AllocHGlobal(this._maxIndexCount * sizeof (ushort));

            // Initialize buffers
            this.Initialize();
        }
        
        private int _maxVertexCount;
        private int _maxIndexCount;

        /// <summary>
        /// Emptiness is judged by indices only, so a batch that reserved vertices but no indices
        /// reports empty.
        /// </summary>
        public bool IsEmpty { get { return this._indexCount == 0; } }

        /// <summary>
        ///  Prepares the stream for rendering
        /// </summary>
        public unsafe void Open()
        {
            // Bind vertex stream source
            var hr = this._d3dDevice.SetStreamSource(0, this._vertexBuffer, 0, (uint)sizeof(Vertex2D));
            Watcher.AssertCritical(hr, "Unable to set stream source");
            // Bind index stream source
            hr = this._d3dDevice.SetIndices(this._indexBuffer);
            Watcher.AssertCritical(hr, "Unable to set indices");
            // Bind vertex declaration
            hr = this._d3dDevice.SetVertexDeclaration(this._vertexDeclaration);
            Watcher.AssertCritical(hr, "Unable to set vertex declaration");
        }

        /// <summary>
        ///  Finishes rendering - draws remaining batch and resets internal buffers
        /// </summary>
        public void Close()
        {
            this.Flush();
        }

        /// <summary>
        ///  Starts new batch of primitives
        /// </summary>
        /// <param name="type">primitive type</param>
        /// <param name="vertexCount">allocated vertices</param>
        /// <param name="indexCount">allocated indices</param>
        private void BeginBatch(PrimitiveType type, int vertexCount, int indexCount)
        {
            // Equal to the maximum is allowed; only larger requests throw.
            if (vertexCount > this._maxVertexCount)
                throw new ArgumentOutOfRangeException(string.Format("Vertex count {0} is greater than maximum allowed {1}", vertexCount, this._maxVertexCount));
            if (indexCount > this._maxIndexCount)
                throw new ArgumentOutOfRangeException(string.Format("Index count {0} is greater than maximum allowed {1}", indexCount, this._maxIndexCount));
            
            // Every batch writes from offset zero, which is why Draw can always use start index
            // and base vertex 0.
            this._vertexCount = this._indexCount = 0;
            this._primitiveType = type;
            this._batchIsOpened = true;
        }

        /// <summary>
        ///  Ends primitive batch
        /// </summary>
        public void EndBatch()
        {
            // Does nothing when no batch is open, so calling Flush or Close repeatedly, or on an
            // empty stream, draws nothing extra.
            if (this._batchIsOpened)
            {
                this.DrawBatch();
                this._batchIsOpened = false;
            }
        }

        /// <summary>
        ///  Allocates new vertex fragment
        /// </summary>
        /// <param name="fragment">vertex fragment to allocate</param>
        /// <param name="location">returns pointer to vertex array and index array</param>
        public unsafe void AllocateFragment(VertexFragment fragment, out FragmentLocation location)
        {
            // If batch is open and fragment specified wouldn't fit this batch, close this and create new batch;
            // a strip or fan always starts its own batch, as joined to another it would bridge the two shapes
            bool isStripOrFan = fragment.PrimitiveType == PrimitiveType.ListStrip || fragment.PrimitiveType == PrimitiveType.TriangleStrip || fragment.PrimitiveType == PrimitiveType.TriangleFan;
            if (this._batchIsOpened && (isStripOrFan || fragment.VertexCount + this._vertexCount > this._maxVertexCount || fragment.IndexCount + this._indexCount > this._maxIndexCount || fragment.PrimitiveType != this._primitiveType))
            {
                // Close batch
                this.EndBatch();
            }

            // Open batch
            if (!this._batchIsOpened)
            {
                this.BeginBatch(fragment.PrimitiveType, Math.Max(fragment.VertexCount, this._maxVertexCount), Math.Max(fragment.IndexCount, this._maxIndexCount));
            }

            // Return pointers to current vertex and index arrays
            location.Vertices = (Vertex2D*)this._vertexDataPtr + this._vertexCount;
            // The pointers stay valid only until the batch closes; the next batch overwrites the
            // same memory from the start.
            location.Indices = (ushort*)this._indexDataPtr + this._indexCount;
            // BaseIndex is the fragment's first vertex within the batch, and callers add it to
            // their local indices. For example, after 100 vertices, a fragment's local vertex 2 is
            // index 102.
            location.BaseIndex = (ushort)this._vertexCount;

            // Advance current indices
            this._vertexCount += fragment.VertexCount;
            // Counters advance before the caller writes, so the caller must fill exactly the
            // counts it asked for, or stale data is drawn.
            this._indexCount += fragment.IndexCount;
        }

        /// <summary>
        ///  Draws all buffered primitves
        /// </summary>
        public void Flush()
        {
            this.EndBatch();
        }

        /// <summary>
        ///  Initializes internal vertex and index buffers
        /// </summary>
        private void Initialize()
        {
            // Calculate needed buffer size
            int vBufferSize = this._maxVertexCount*Marshal.SizeOf(typeof(Vertex2D)), iBufferSize = this._maxIndexCount*sizeof(ushort);

            // Create vertex and index buffers
            var hr = this._d3dDevice.CreateVertexBuffer((uint)vBufferSize, D3DUsage.DynamicWriteonly, 0, D3DPool.D3DPOOL_DEFAULT, out this._vertexBuffer);
            // Default-pool resources are lost on device reset. That is why BeforeDeviceReset
            // destroys them and AfterDeviceReset recreates them.
            Watcher.AssertCritical(hr, "Create vertex buffer of size {0} bytes", vBufferSize);
            hr = this._d3dDevice.CreateIndexBuffer((uint)iBufferSize, D3DUsage.DynamicWriteonly, D3DFormat.Index16, D3DPool.D3DPOOL_DEFAULT, ref this._indexBuffer);
            Watcher.AssertCritical(hr, "Create index buffer of size {0} bytes", iBufferSize);
        }

        /// <summary>
        ///  Delete all reference to video memory resources
        /// </summary>
        public override void Destroy()
        {
            // Release DX objects
            this._vertexBuffer.Dispose();
            this._indexBuffer.Dispose();

            // Clear references to prepare them for GC.Collect()
            this._vertexBuffer = null;
            // Nulling lets a later Initialize replace them.
            this._indexBuffer = null;
        }

        /// <summary>
        ///  Copies data from system memory buffers to GPU
        /// </summary>
        /// <param name="vertexCount">vertex count</param>
        /// <param name="indexCount">index count</param>
        private unsafe void CopyData(int vertexCount, int indexCount)
        {
            // Lock video memory buffers
            Device.PerfMonitor.StartTimer(DeviceTimer.BufferLock);
            // Discard gives fresh memory without waiting on the GPU's earlier draw, but drops old
            // contents. The whole batch is therefore rewritten from offset zero on every call, and
            // only the used byte range is locked.
            var hr = this._vertexBuffer.Lock(0, (uint)(vertexCount * sizeof(Vertex2D)), out void* pv, D3DLockFlags.Discard);
            Watcher.AssertCritical(hr, "Lock vertex buffer");
            hr = this._indexBuffer.Lock(0, (uint)(indexCount * sizeof(ushort)), out void* pi, D3DLockFlags.Discard);
            Watcher.AssertCritical(hr, "Lock index buffer");

            // copy vertices
            var vertexData = (Vertex2D*)pv;
            var indexData = (UInt16*)pi;
            for (int i = 0; i < vertexCount; i++)
                vertexData[i] = ((Vertex2D*)_vertexDataPtr)[i];

            // copy indices
            for (int i = 0; i < indexCount; i++)
                indexData[i] = ((UInt16*)_indexDataPtr)[i];
            // The lock timer also covers the per-element copy, not just the Lock calls.
            Device.PerfMonitor.StopTimer(DeviceTimer.BufferLock);

            // Unlock buffers
            Device.PerfMonitor.StartTimer(DeviceTimer.BufferUnlock);
            // The GPU can read the data only after unlock, so Draw must follow this, never precede
            // it.
            this._vertexBuffer.Unlock();
            this._indexBuffer.Unlock();
            Device.PerfMonitor.StopTimer(DeviceTimer.BufferUnlock);
        }

        /// <summary>
        ///  Draws current batch and resets current batch
        /// </summary>
        private void DrawBatch()
        {
            // The copy must come before the draw, because DrawIndexedPrimitive reads the GPU
            // buffers, not the system-memory staging.
            this.CopyData(this._vertexCount, this._indexCount);
            this.Draw(this._primitiveType, this._vertexCount, this._indexCount, CalculatePrimitiveCount(this._primitiveType, this._indexCount));
        }

        /// <summary>
        /// Primitive count follows from the index count per topology. For example, 6 indices make 2
        /// triangles in a list, 5 indices make 3 triangles in a strip or fan and 3 lines in a line
        /// strip. Unlisted types yield 0.
        /// </summary>
        public static int CalculatePrimitiveCount(PrimitiveType primitiveType, int indexCount)
        {
            switch (primitiveType)
            {
                case PrimitiveType.PointList:
                    return indexCount;
                case PrimitiveType.LineList:
                    return indexCount / 2;
                case PrimitiveType.ListStrip:
                    return indexCount - 1;
                case PrimitiveType.TriangleList:
                    return indexCount / 3;
                case PrimitiveType.TriangleStrip:
                case PrimitiveType.TriangleFan:
                    return indexCount - 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        ///  Draws specified primitives using inticies
        /// </summary>
        /// <param name="primitiveType">primitive type to render</param>
        /// <param name="vertexCount">vertex count</param>
        /// <param name="indexCount">index count</param>
        /// <param name="primitiveCount">primitive count</param>
        private void Draw(PrimitiveType primitiveType, int vertexCount, int indexCount, int primitiveCount)
        {
            // Make indexed draw call
            this.Device.PerfMonitor.StartTimer(DeviceTimer.Drawing);
            // Vertex range 0..vertexCount-1 and start index 0 match the batch layout, because each
            // batch begins at the buffer start.
            var hr = this._d3dDevice.DrawIndexedPrimitive(primitiveType, 0, 0, (uint)vertexCount, 0, (uint)primitiveCount);
            Watcher.AssertCritical(hr, "DrawIndexedPrimitive failed for type {0} and {1} vertices, {2} primitives", primitiveType, vertexCount, primitiveCount);

            // add some profiling
            this.Device.PerfMonitor.AddCounter(DeviceCounter.VerticesDrawn, vertexCount);
            this.Device.PerfMonitor.AddCounter(DeviceCounter.IndicesDrawn, indexCount);
            this.Device.PerfMonitor.AddCounter(DeviceCounter.PrimitivesDrawn, primitiveCount);
            // Counts one per draw call, so it measures how often batches were split.
            this.Device.PerfMonitor.AddCounter(DeviceCounter.BatchesRendered);
            this.Device.PerfMonitor.StopTimer(DeviceTimer.Drawing);
        }

        public void SetBatchSizeHint(int batchSizeHint)
        {
            
        }


        /// <summary>
        /// Releases the default-pool buffers the device cannot keep across a reset. The staging
        /// memory and vertex declaration are kept.
        /// </summary>
        protected override void BeforeDeviceReset()
        {
            this.Destroy();
        }

        protected override void AfterDeviceReset()
        {
            // Recreates the buffers at the same sizes. Stream bindings must be restored by calling
            // Open again.
            this.Initialize();
        }
    }
}
