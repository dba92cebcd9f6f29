using System;
using Vortex.Utils;

namespace Vortex.Drawing.Particles
{
	/// <summary>
	/// Represents particle system.
	/// </summary>
	public class ParticleSystem
	{
		private IParticleProvider m_Provider;
		private EmitterParameters m_Emitter;

		/// <summary>
		/// Emitter settings.
		/// </summary>
		public EmitterParameters Emitter
		{
			get { return m_Emitter; }
		}

		/// <summary>
		/// Determines if particle system should emit particles continously.
		/// Defauls is true.
		/// </summary>
		public bool Continous
		{
			get { return m_Continous; }
			set { m_Continous = value; }
		}

		private ParticleCollection m_Collection = new ParticleCollection();
		private float m_UnemittedParticles = 0f;
		private bool m_Continous = true;

		/// <summary>
		/// Initializes particle system with default emitter parameters.
		/// </summary>
		public ParticleSystem(IParticleProvider provider)
		{
			m_Provider = provider;
			m_Emitter = new EmitterParameters();
		}

		/// <summary>
		/// Initializes particle system with given emitter parameters.
		/// </summary>
		/// <param name="parameters">Emitter parameters.</param>
		/// <param name="provider">Particle provider.</param>
		public ParticleSystem(EmitterParameters parameters, IParticleProvider provider)
		{
			if (null == parameters) throw new ArgumentNullException("parameters");
			m_Provider = provider;
			m_Emitter = parameters;
		}

		/// <summary>
		/// Particles collection. Used for better encapsulation.
		/// </summary>
		public ParticleCollection Collection
		{
			get { return m_Collection; }
			set
			{
				if (null == value) throw new ArgumentNullException();
				m_Collection = value;
			}
		}

		/// <summary>
		/// Emits particles.
		/// </summary>
		/// <param name="particleCount">Amount of particles to emit.</param>
		public void Emit(int particleCount)
		{
			for (int n = 0; n < particleCount; n++)
			{
				BaseParticle particle = m_Provider.CreateParticle();
				switch (Emitter.RegionType)
				{
					case EmitterRegionType.Radial:
						// The angle is uniform over a full turn of 2π.
						float a = RandomUtils.NextFloat(6.2831855f);
						// The distance is uniform between From and To. Because of that, particles
						// are denser near the inner radius than an area-uniform spread would be.
						float d = Emitter.DistributionRange.From +
							Emitter.DistributionRange.Difference * RandomUtils.NextFloat();

						particle.XY = Emitter.Location +
							new Vector2((float)Math.Cos(a) * d, (float)Math.Sin(a) * d);

						break;

					case EmitterRegionType.Rectangular:
						// In rectangular mode, From is the width along Direction and To is the
						// height across it. Each offset covers -half to +half, so the rectangle is
						// centered on Location.
						float dx = Emitter.DistributionRange.From * RandomUtils.NextFloat(-0.5f, 0.5f);
						float dy = Emitter.DistributionRange.To * RandomUtils.NextFloat(-0.5f, 0.5f);

						float dir = Emitter.Direction;
						float cx = (float)Math.Cos(dir);
						float cy = (float)Math.Sin(dir);

						// (cx, cy) points along Direction and (cy, -cx) is perpendicular to it,
						// which rotates the rectangle by Direction.
						particle.XY = Emitter.Location + new Vector2(cx, cy) * dx +
													new Vector2(cy, -cx) * dy;
						break;

					default:
						// Any other region type emits every particle exactly at Location.
						particle.XY = Emitter.Location;
						break;
				}

				m_Collection.Add(particle);
			}
        }

		/// <summary>
		/// Updates particle system.
		/// </summary>
		/// <param name="timeDelta">Time passed after last update.</param>
		public void Update(float timeDelta)
		{
			if (this.Continous)
			{
				// Fractional particles carry over between frames, so low rates still emit over
				// time.
				m_UnemittedParticles += m_Emitter.Rate * timeDelta;

				// Particles are emitted in whole pulses. A non-positive PulseAmount means single
				// particles.
				float pulse = m_Emitter.PulseAmount > 0 ? m_Emitter.PulseAmount : 1;
				// Strictly greater: a backlog exactly equal to one pulse waits for the next
				// update. With rate 30, delta 0.1 and pulse 5, the backlog is 3 (no emission),
				// then 6, which emits 5 and keeps 1.
				if (m_UnemittedParticles > pulse)
				{
					float fraction = m_UnemittedParticles % pulse;
					int particlesToEmit = (int)(m_UnemittedParticles - fraction);
					this.Emit(particlesToEmit);
					m_UnemittedParticles = fraction;
				}
			}

			// Runs after emission, so particles emitted in this call already age by this delta.
			m_Collection.Update(timeDelta);
		}

		/// <summary>
		/// Draws particle system.
		/// </summary>
		/// <param name="canvas">Canvas for drawing.</param>
		public void Draw(Canvas2D canvas)
		{
			Draw(canvas, true);
		}

		public void Draw(Canvas2D canvas, bool reverseOrder)
		{
			m_Collection.Draw(canvas, reverseOrder);
		}

		/// <summary>
		/// Moves emitter to new position.
		/// </summary>
		/// <param name="x">New X coordinate.</param>
		/// <param name="y">New Y coordinate.</param>
		public void MoveTo(float x, float y)
		{
			// Positions are fixed at emission, so moving the emitter affects only later particles.
			Emitter.Location = new Vector2(x, y);
		}

		/// <summary>
		/// Moves emitter to new position.
		/// </summary>
		/// <param name="vector">New coordinates.</param>
		public void MoveTo(Vector2 vector)
		{
			Emitter.Location = vector;
		}
	}
}
