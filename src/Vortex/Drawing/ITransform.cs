namespace Vortex.Drawing
{
	/// <summary>
	/// Something that can be expressed as a 2D transform and applied to a canvas.
	/// </summary>
	public interface ITransform
	{
		/// <summary>
		/// Gets the transform this object stands for.
		/// </summary>
		/// <param name="transform">Resulting transform.</param>
		void GetTransform(out Transform2D transform);
	}
}
