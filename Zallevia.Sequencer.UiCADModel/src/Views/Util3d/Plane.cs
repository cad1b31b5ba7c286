/*
 * A plane is the set of points p with Normal·p = DistanceFromOrigin.
 */
using OpenTK;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class Plane
    {
        public Vector3d Normal { get; set; }
        public double DistanceFromOrigin { get; set; }

        public Plane(Vector3d normal, double distFromOrigin = 0.0)
        {
            this.Normal = normal;
            // Only the normal is normalized; the distance is kept as given.
            this.Normal = Vector3d.Normalize(this.Normal);
            this.DistanceFromOrigin = distFromOrigin;
        }

        /// <summary>
        /// Intersects the line through a and b with the plane.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public Vector3d IntersectLine(Vector3d a, Vector3d b)
        {
            var ab = b - a;

            var d = Vector3d.Dot(Normal, a);
            var d1 = Vector3d.Dot(Normal, ab);

            // Solves Normal·(a + t·ab) = DistanceFromOrigin for t. Example: for the plane z = 5
            // with a = (0,0,0) and b = (0,0,10), t = 0.5 and the result is (0,0,5).
            var result = a + (DistanceFromOrigin - d) / d1 * ab;
            return result;
        }
    }
}
