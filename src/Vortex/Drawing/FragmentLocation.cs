namespace Vortex.Drawing
{
	/// <summary>
	/// Where an allocated vertex fragment is written: its vertices, its indices, and the index of
	/// its first vertex in the batch.
	/// </summary>
	public unsafe struct FragmentLocation
	{
		public Vertex2D* Vertices;
		public ushort* Indices;
		public ushort BaseIndex;
	}
}
