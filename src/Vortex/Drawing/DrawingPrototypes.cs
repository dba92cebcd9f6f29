using System.Collections.Generic;

namespace Vortex.Drawing
{
	/// <summary>
	/// Handles an event of a drawing device, such as its reset.
	/// </summary>
	public delegate void DeviceEventHandler(DrawingDevice device);

	/// <summary>
	/// Handles an event of a drawing target: its surface was created, destroyed or resized.
	/// </summary>
	public delegate void DrawingTargetEventHandler(IDrawingTarget target);

	/// <summary>
	/// Turns an object into the vertices that stand for it in a <see cref="VertexBuffer"/>.
	/// </summary>
	public delegate IEnumerable<Vertex2D> VertexConverter<T>(T obj);
}
