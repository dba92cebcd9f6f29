using System.Xml.Serialization;

namespace Vortex.Drawing
{
    /// <summary>
    /// Transform for rotating coordinates along Z axis.
    /// </summary>
    public class Rotation : ITransform
    {
        /// <summary>
        /// The origin stays at zero unless a constructor or property sets it.
        /// </summary>
        private Vector2 _origin;
        private float _angle;

        /// <summary>
        /// Creates new instance of <see cref="Rotation"/> class.
        /// </summary>
        /// <param name="angle">Rotation angle.</param>
        public Rotation(float angle)
        {
            // With no origin given, the rotation is about (0, 0).
            _angle = angle;
        }

        /// <summary>
        /// Creates new instance of <see cref="Rotation"/> class.
        /// </summary>
        /// <param name="angle">Rotation angle.</param>
        /// <param name="origin">Rotation origin.</param>
        public Rotation(float angle, Vector2 origin)
        {
            _origin = origin;
            _angle = angle;
        }

        /// <summary>
        /// Creates new instance of <see cref="Rotation"/> class.
        /// </summary>
        /// <param name="angle">Rotation angle.</param>
        /// <param name="originX">X coordinate of rotation origin.</param>
        /// <param name="originY">Y coordinate of rotation origin.</param>
        public Rotation(float angle, float originX, float originY)
        {
            _origin = new Vector2(originX, originY);
            _angle = angle;
        }

        /// <summary>
        /// Gets or sets rotation angle.
        /// </summary>
        public float Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        /// <summary>
        /// Gets or sets rotation origin.
        /// </summary>
        public Vector2 Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        /// <summary>
        /// Gets or sets rotation origin X coordinate.
        /// </summary>
        public float OriginX
        {
            get { return _origin.X; }
            set { _origin.X = value; }
        }

        /// <summary>
        /// Gets or sets rotation origin Y coordinate.
        /// </summary>
        public float OriginY
        {
            get { return _origin.Y; }
            set { _origin.Y = value; }
        }

        /// <summary>
        /// Gets empty rotation that has zero angle.
        /// </summary>
        public static Rotation Empty
        {
            // Each read returns a new instance, so changing the returned object never affects
            // another caller's empty rotation.
            get { return new Rotation(0); }
        }

        /// <summary>
        /// Produces 2D affine matrix for this rotation.
        /// </summary>
        /// <param name="transform">Output result that stores rotation matrix values.</param>
        public void GetTransform(out Transform2D transform)
        {
            // The matrix is rebuilt from the current angle and origin on every call, so property
            // changes take effect at the next call.
            Transform2D.CreateRotation(_angle, ref _origin, out transform);
        }
    }
}
