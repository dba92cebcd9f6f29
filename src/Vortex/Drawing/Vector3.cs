namespace Vortex.Drawing
{
	/// <summary>
	/// Three-component float vector (a vertex position with its depth, a shader constant).
	/// </summary>
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}
