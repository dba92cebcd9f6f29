namespace Vortex.Drawing.Particles
{
	/// <summary>
	/// Creates the particles a particle system emits.
	/// </summary>
	public interface IParticleProvider
	{
		BaseParticle CreateParticle();
	}

	/// <summary>
	/// Shape of the region an emitter places new particles in.
	/// </summary>
	public enum EmitterRegionType
	{
		/// <summary>A ring around the location, between the distribution range's From and To.</summary>
		Radial,
		/// <summary>A rectangle centred on the location, From wide along the direction and To across it.</summary>
		Rectangular
	}
}
