namespace Vortex.Drawing.Particles
{
	/// <summary>
	/// Represents base implementation of particle.
	/// </summary>
	public abstract class BaseParticle : SpriteEntity
	{
		/// <summary>
		/// Lifetime in seconds. Progress is elapsed time divided by this.
		/// </summary>
		private float m_TimeToLive;
		private float m_LifeTime;
		private float m_LifeProgress;
		/// <summary>
		/// Initializes particle.
		/// </summary>
		/// <param name="provider">Provider instance.</param>
		/// <param name="timeToLive">Particle life time in seconds.</param>
		public BaseParticle(ISpriteSource provider, float timeToLive)
			: base(provider)
		{
			m_TimeToLive = timeToLive;
			m_LifeProgress = 0f;
		}

		/// <summary>
		/// Determines if paricle is alive.
		/// </summary>
		public bool IsAlive
		{
			// The particle counts as dead once elapsed time reaches its lifetime, so progress 1 is
			// already dead.
			get { return m_LifeProgress < 1f; }
		}

		/// <summary>
		/// Particle life progress.
		/// </summary>
		public float LifeProgress
		{
			get { return m_LifeProgress; }
		}

		/// <summary>
		/// Time to live.
		/// </summary>
		public float TimeToLive
		{
			get { return m_TimeToLive; }
		}

		/// <summary>
		/// Updates particle.
		/// </summary>
		/// <param name="timeDelta">Time passed after last update.</param>
		/// <returns>Return true if particle is still alive.</returns>
		public virtual bool Update(float timeDelta)
		{
			m_LifeTime += timeDelta;
			// With a lifetime of zero, the first positive delta makes progress infinite, so the
			// particle dies on its first update.
			m_LifeProgress = m_LifeTime / m_TimeToLive;
			return m_LifeProgress < 1f;
		}
	}
}
