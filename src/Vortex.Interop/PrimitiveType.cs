namespace Vortex.Drawing
{
    /// <summary>
    /// Kind of primitives a vertex batch draws, with Direct3D's D3DPRIMITIVETYPE numbers, so the
    /// drawing code hands it to the device as it is.
    /// </summary>
    public enum PrimitiveType
    {
        Undefined = 0,
        PointList = 1,
        LineList = 2,
        ListStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5,
        TriangleFan = 6
    }
}
