namespace Vortex.Drawing
{
	/// <summary>
	/// Four-component float vector, as a shader constant register holds it.
	/// </summary>
	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;
	}
}
