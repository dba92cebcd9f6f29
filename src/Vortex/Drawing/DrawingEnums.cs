using System;

namespace Vortex.Drawing
{
	/// <summary>
	/// How the canvas treats the vertices given to DrawTriangle, DrawQuad and DrawPrimitives.
	/// </summary>
	[Flags]
	public enum DrawingFlags
	{
		None = 0,
		/// <summary>Positions are taken as they are, without the canvas transform.</summary>
		SkipXYTransform = 1,
		/// <summary>The canvas Z replaces the vertices' own.</summary>
		ForceCanvasZ = 2,
		/// <summary>UV1 is given in texture pixels and mapped into the texture.</summary>
		TransformUV1 = 4,
		/// <summary>UV2 is given in brush texture pixels and mapped into the brush texture.</summary>
		TransformUV2 = 8
	}

	/// <summary>
	/// The canvas states changed since the renderer last applied them; Texture0 shifted left by a
	/// sampler index is that sampler's texture.
	/// </summary>
	[Flags]
	public enum CanvasStateChanges
	{
		None = 0,
		VertexShader = 0x1,
		PixelShader = 0x2,
		Blending = 0x4,
		AlphaTest = 0x8,
		ZEffect = 0x10,
		Clipping = 0x20,
		Texture0 = 0x100,
		BrushTexture = Texture0 << CanvasStates.BRUSH_TEXTURE_INDEX,
		All = 0xFFFF
	}

	/// <summary>
	/// How text is placed in a layout region: Left and Right together centre it horizontally,
	/// Top and Bottom together centre it vertically. The other names are the same bits as they
	/// are read elsewhere: ALIGN_X (a right side is set), DIR_RIGHT_TO_LEFT (centred), and their
	/// vertical counterparts.
	/// </summary>
	[Flags]
	public enum TextLayout : ushort
	{
		Left = 0x1,
		Right = 0x2,
		HCenter = Left | Right,
		Top = 0x4,
		Bottom = 0x8,
		VCenter = Top | Bottom,
		ALIGN_X = Right,
		ALIGN_Y = Bottom,
		DIR_RIGHT_TO_LEFT = HCenter,
		DIR_BOTTOM_TO_TOP = VCenter,
		RequireVerticalAlignment = Bottom,
		VerticalMiddleAlign = VCenter
	}

	/// <summary>
	/// Texture sizes the device supports.
	/// </summary>
	public enum TextureSizeOptions
	{
		NonPow2,
		NonPow2Conditional,
		Pow2Only
	}

	/// <summary>
	/// How a texture is sampled, with Direct3D's D3DTEXTUREFILTERTYPE numbers.
	/// </summary>
	public enum TextureFilter
	{
		None = 0,
		Point = 1,
		Linear = 2,
		Anisotropic = 3
	}

	/// <summary>
	/// Whether an automatic target texture has a depth buffer of its own or shares its target's.
	/// </summary>
	public enum DrawingTargetZUsage
	{
		Own,
		Shared
	}
}
