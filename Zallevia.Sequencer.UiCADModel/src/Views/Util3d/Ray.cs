/*
 * A ray as an origin and a direction; the constructor stores both as given and does not normalize
 * the direction.
 */
using OpenTK;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class Ray
    {
        public Ray(Vector3d origin, Vector3d direction)
        {
            this.Origin = origin;
            this.Direction = direction;
        }

        public Vector3d Origin { get; set; }
        public Vector3d Direction { get; set; }
    }
}
