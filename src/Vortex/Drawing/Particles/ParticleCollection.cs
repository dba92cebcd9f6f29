using System.Collections.Generic;

namespace Vortex.Drawing.Particles
{
	/// <summary>
	/// Represents particle collection.
	/// </summary>
	public class ParticleCollection
	{
		private List<BaseParticle> m_Particles = new List<BaseParticle>();
		private List<BaseParticle> m_ShadowParticles = new List<BaseParticle>();

		public ParticleCollection()
		{
		}

		/// <summary>
		/// Adds new particle to collection.
		/// </summary>
		/// <param name="particle">New particle.</param>
		public void Add(BaseParticle particle)
		{
			m_Particles.Add(particle);
		}

		/// <summary>
		/// Total amout of particles in collection.
		/// </summary>
		public int Count
		{
			get { return m_Particles.Count; }
		}

		/// <summary>
		/// All particles.
		/// </summary>
		public IEnumerable<BaseParticle> Particles
		{
			get { return m_Particles; }
		}

		/// <summary>
		/// Clears collection.
		/// </summary>
		public void Clear()
		{
			// Only the live list needs clearing, because the shadow list is already empty outside
			// Update.
			m_Particles.Clear();
		}

		public void Update(float timeDelta)
		{
			// Each particle is updated exactly once per call. Only particles that report being
			// alive are copied into the shadow list.
			foreach (BaseParticle particle in m_Particles)
			{
				if (particle.Update(timeDelta))
				{
					m_ShadowParticles.Add(particle);
				}
			}

			// Swapping the lists drops dead particles without removing items during enumeration
			// and without allocating. The shadow list is always empty between calls.
			List<BaseParticle> temp = m_ShadowParticles;
			m_ShadowParticles = m_Particles;
			m_Particles = temp;
			m_ShadowParticles.Clear();
		}

		public void Draw(Canvas2D canvas, bool reverseOrder)
		{
			// The list is in emission order with dead ones removed; reverse order draws the newest first.
			for (int n = 0; n < m_Particles.Count; ++n)
			{
				canvas.DrawSpriteEntity(m_Particles[reverseOrder ? m_Particles.Count - 1 - n : n]);
			}
		}
	}
}
