namespace Vortex.Drawing.Particles
{
    /// <summary>
    /// Collection of particles emmiter parameters.
    /// </summary>
    public class EmitterParameters
    {
        /// <summary>
        /// Location of particle emitter.
        /// </summary>
        public Vector2 Location;
        /// <summary>
        /// Distribution range of particle emitter.
        /// </summary>
        public Range DistributionRange;
        /// <summary>
        /// Emission rate of particle emitter. Measured in particles per second.
        /// </summary>
        public float Rate;
        /// <summary>
        /// Amount of particle pulsing.
        /// </summary>
        public float PulseAmount;
        /// <summary>
        /// Distribution direction.
        /// </summary>
        public float Direction;
        /// <summary>
        /// Type of emitter distribution region.
        /// </summary>
        public EmitterRegionType RegionType;

        /// <summary>
        /// Creates new instance of particle emitter parameters structure with default properties.
        /// </summary>
        public EmitterParameters()
        {
            // Defaults are a radial region, a distribution range of 0 to 50, a pulse amount of 1
            // and 500 particles per second. Location and direction stay zero.
            RegionType = EmitterRegionType.Radial;
            DistributionRange = new Range(0, 50);
            PulseAmount = 1.0f;
            Rate = 500.0f;
        }

        /// <summary>
        /// Clones current particle emitter parameters structure.
        /// </summary>
        public EmitterParameters Clone()
        {
            // MemberwiseClone is shallow: every field is copied as is, and any field of reference
            // type is shared with the clone.
            return (EmitterParameters)this.MemberwiseClone();
        }
    }
}
