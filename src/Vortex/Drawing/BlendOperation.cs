namespace Vortex.Drawing
{
	/// <summary>
	/// Operation used to combine source and destination colors when blending.
	/// </summary>
	public enum BlendOperation
	{
		/// <summary>
		/// Starts at 1, so default(BlendOperation) matches no named member.
		/// </summary>
		Add = 1,
		Subtract = 2,
		RevSubtract = 3,
		Min = 4,
		Max = 5,
	}
}
