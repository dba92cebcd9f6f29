/*
 * Describes one 2D vertex (position with depth, packed color, two texture coordinate sets) plus
 * its matching Direct3D vertex declaration.
 */
using Vortex.Interop.Direct3D;

namespace Vortex.Drawing
{
	/// <summary>
	/// Structures represents custom 2D vertex.
	/// </summary>
	public struct Vertex2D
	{
		/// <summary>
		/// Offsets assume XY and Z form the 12-byte Float3, Color the 4-byte D3dColor at 12, then
		/// UV1 at 16 and UV2 at 24; changing field order or sizes breaks this declaration.
		/// </summary>
		private static D3DVertexElement[] _declarationElements = new D3DVertexElement[]
		{
				new D3DVertexElement(0, D3DDeclType.Float3, D3DDeclUsage.Position),
				new D3DVertexElement(12, D3DDeclType.D3dColor, D3DDeclUsage.Color),
				new D3DVertexElement(16, D3DDeclType.Float2, D3DDeclUsage.TexCoord, 0),
				new D3DVertexElement(24, D3DDeclType.Float2, D3DDeclUsage.TexCoord, 1),
				D3DVertexElement.End
		};

		public Vector2 XY;
		public float Z;
		public ColorU Color;
		public Vector2 UV1;
		public Vector2 UV2;

		/// <summary>
		/// The setter writes components into XY in place instead of replacing it.
		/// </summary>
		public Vector3 XYZ
		{
			get { return XY.ToVector3(Z); }
			set
			{
				XY.X = value.X;
				XY.Y = value.Y;
				Z = value.Z;
			}
		}

		/// <summary>
		/// Shorter constructors default Z to 0, color to ColorU.Blank and both UV sets to zero.
		/// </summary>
		public Vertex2D(Vector2 XY)
			: this(XY, 0f, ColorU.Blank, Vector2.Zero, Vector2.Zero)
		{ }

		public Vertex2D(Vector2 XY, float Z)
			:this(XY, Z, ColorU.Blank, Vector2.Zero, Vector2.Zero)
		{ }

		public Vertex2D(Vector2 XY, ColorU color)
			: this(XY, 0f, color, Vector2.Zero, Vector2.Zero)
		{ }

		public Vertex2D(Vector2 XY, float Z, ColorU color)
			: this(XY, Z, color, Vector2.Zero, Vector2.Zero)
		{ }

		public Vertex2D(Vector2 XY, float Z, ColorU color, Vector2 uv1)
			: this(XY, Z, color, uv1, Vector2.Zero)
		{ }

		public Vertex2D(Vector2 XY, float Z, ColorU color, Vector2 uv1, Vector2 uv2)
		{
			this.XY = XY;
			this.Z = Z;
			this.Color = color;
			this.UV1 = uv1;
			this.UV2 = uv2;
		}

		internal static D3DVertexElement[] DeclarationElements
		{
			get { return _declarationElements; }
		}
	}
}
