/*
 * Scaling describes a 2D scale around an origin point. It holds a per-axis factor and an origin,
 * both editable whole or one axis at a time, and GetTransform turns them into a Transform2D
 * through Transform2D.CreateScaling. Single-factor constructors use that value for both axes, and
 * the origin defaults to Vector2.Zero.
 */
namespace Vortex.Drawing
{
	public class Scaling : ITransform
	{
		public Scaling(float factor)
		{
			_factor = new Vector2(factor);
			_origin = Vector2.Zero;
		}

		public Scaling(Vector2 factor)
		{
			_factor = factor;
			_origin = Vector2.Zero;
		}

		public Scaling(float factor, Vector2 origin)
		{
			_factor = new Vector2(factor);
			_origin = origin;
		}

		public Scaling(float factor, float originX, float originY)
		{
			_factor = new Vector2(factor);
			_origin = new Vector2(originX, originY);
		}

		public Scaling(float factorX, float factorY, float originX, float originY)
		{
			_factor = new Vector2(factorX, factorY);
			_origin = new Vector2(originX, originY);
		}

		public Scaling(Vector2 factor, Vector2 origin)
		{
			_factor = factor;
			_origin = origin;
		}

		public Vector2 Factor
		{
			get { return _factor; }
			set { _factor = value; }
		}

		public float FactorX
		{
			get { return _factor.X; }
			set { _factor.X = value; }
		}

		public float FactorY
		{
			get { return _factor.Y; }
			set { _factor.Y = value; }
		}

		public Vector2 Origin
		{
			get { return _origin; }
			set { _origin = value; }
		}

		public float OriginX
		{
			get { return _origin.X; }
			set { _origin.X = value; }
		}

		public float OriginY
		{
			get { return _origin.Y; }
			set { _origin.Y = value; }
		}

		/// <summary>
		/// A new instance with factor 1 is returned each time, so changing one result never alters
		/// another caller's Empty.
		/// </summary>
		public static Scaling Empty { get { return new Scaling(1); } }

		/// <summary>
		/// The transform is built from the current fields on each call, so later changes to Factor
		/// or Origin apply only to transforms fetched after them.
		/// </summary>
		public void GetTransform(out Transform2D transform)
		{
			Transform2D.CreateScaling(ref _factor, ref _origin, out transform);
		}

		Vector2 _origin;
		Vector2 _factor;

	}
}
