namespace Vortex.Drawing
{
	/// <summary>
	/// Describes a common render unit that is defined by its vertex count
	/// and the type of primitive to generate. Doesn't contain actual vertex
	/// data but is to be used when filling vertex streams. Contains a set of
	/// predefined fragments.
	/// </summary>
	internal class VertexFragment
	{
		/// <summary>
		/// Number of vertices in fragment.
		/// </summary>
		public int VertexCount;

	    /// <summary>
	    /// Indices per primitive are 2 per line in LineList and 3 per triangle in TriangleList. So
	    /// Rect uses 8 indices for four edges over 4 vertices, Quad uses 6 for two triangles, and
	    /// StyledRect uses 24 for eight triangles over 10 vertices.
	    /// </summary>
	    public int IndexCount;

		/// <summary>
		/// Type of primitive to generate.
		/// </summary>
		public PrimitiveType PrimitiveType;

		/// <summary>
		/// Creates a new vertex fragment.
		/// </summary>
		/// <param name="vertexCount">Vertex count.</param>
		/// <param name="indexCount">Index count.</param>
		/// <param name="primitiveType">Primitive type.</param>
		public VertexFragment(int vertexCount, int indexCount, PrimitiveType primitiveType)
		{
			VertexCount = vertexCount;
		    IndexCount = indexCount;
			PrimitiveType = primitiveType;
		}

		/// <summary>
		/// A 2D line (2 vertices).
		/// </summary>
		public static readonly VertexFragment Line = new VertexFragment(2, 2, PrimitiveType.LineList);

		/// <summary>
		/// A rectange (4 vertices) presented as line-objects.
		/// </summary>
		public static readonly VertexFragment Rect = new VertexFragment(4, 8, PrimitiveType.LineList);

        /// <summary>
        /// A styled rectange (10 vertices) presented as triangle-objects.
        /// </summary>
        public static readonly VertexFragment StyledRect = new VertexFragment(10, 24, PrimitiveType.TriangleList);

		/// <summary>
		/// A triangle (3 vertices) presentd as triangle-objects.
		/// </summary>
		public static readonly VertexFragment Triangle = new VertexFragment(3, 3, PrimitiveType.TriangleList);

		/// <summary>
		/// A quad (4 vertices) presented as triangle-objects.
		/// </summary>
		public static readonly VertexFragment Quad = new VertexFragment(4, 6, PrimitiveType.TriangleList);
	}
}
