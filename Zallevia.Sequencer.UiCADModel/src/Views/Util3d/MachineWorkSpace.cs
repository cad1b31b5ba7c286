/*
 * Describes the machine's working box by its zero corner and size, clamps a teach point to that
 * box, and converts between box coordinates and a scaled workspace frame with X mirrored.
 * TransformCoordinatesToWorkspace also swaps Y and Z. Call Init first: until then ZeroPosition and
 * WorkspaceSize are zero vectors, so every teach setter clamps to 0.
 */
using OpenTK;


namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class MachineWorkSpace
    {
        /// <summary>
        /// This must stay a field: the setters assign its X, Y and Z in place, which C# does not
        /// allow on a struct returned by a property.
        /// </summary>
        private Vector3d _currentTeachPosition;

        #region public members

        public Vector3d ZeroPosition { get; set; }
        public Vector3d WorkspaceSize { get; set; }

        public Vector3d WorkspaceCenterPos { get; set; }

        public double TeachCoordianteSystemScale { get; set; }

        /// <summary>
        /// Clamps the value to [ZeroPosition.X, ZeroPosition.X + WorkspaceSize.X].
        /// </summary>
        public double CurrentTeachPointPositionX
        {
            get { return _currentTeachPosition.X; }
            set
            {
                if (value < ZeroPosition.X)
                    value = ZeroPosition.X;

                if (value > (ZeroPosition.X + WorkspaceSize.X))
                    value = ZeroPosition.X + WorkspaceSize.X;

                _currentTeachPosition.X = value;
            }
        }

        /// <summary>
        /// Y runs downward from the zero corner, so the range is [ZeroPosition.Y - WorkspaceSize.Y,
        /// ZeroPosition.Y]. Example: with zero 0 and size 200, 50 becomes 0 and -250 becomes -200.
        /// </summary>
        public double CurrentTeachPointPositionY
        {
            get { return _currentTeachPosition.Y; }
            set
            {
                if (value > ZeroPosition.Y)
                    value = ZeroPosition.Y;

                if (value < (ZeroPosition.Y - WorkspaceSize.Y))
                    value = ZeroPosition.Y - WorkspaceSize.Y;

                _currentTeachPosition.Y = value;
            }
        }

        public double CurrentTeachPointPositionZ
        {
            get { return _currentTeachPosition.Z; }
            set
            {
                if (value < ZeroPosition.Z)
                    value = ZeroPosition.Z;
                if (value > (ZeroPosition.Z + WorkspaceSize.Z))
                    value = ZeroPosition.Z + WorkspaceSize.Z;
                _currentTeachPosition.Z = value;
            }
        }

        /// <summary>
        /// X is measured back from the far edge. Example: zero X 0, size X 100, teach X 30 and
        /// scale 2 give (100 - 30) * 2 = 140.
        /// </summary>
        public double CurrentTeachPositionXWorkspaceConverted
        {
            get { return (WorkspaceSize.X - (CurrentTeachPointPositionX - ZeroPosition.X)) * TeachCoordianteSystemScale; }
        }

        public double CurrentTeachPositionYWorkspaceConverted
        {
            get { return -(CurrentTeachPointPositionY - ZeroPosition.Y) * TeachCoordianteSystemScale; }
        }

        public double CurrentTeachPositionZWorkspaceConverted
        {
            get { return (CurrentTeachPointPositionZ - ZeroPosition.Z) * TeachCoordianteSystemScale; }
        }

        public Plane HighXYPlane { get; set; }

        public Plane LowXYPlane { get; set; }

        #endregion

        #region public functions

        public void Init(Vector3d zeroPosition, Vector3d workspaceSize, double scale)
        {
            ZeroPosition = zeroPosition;
            WorkspaceSize = workspaceSize;
            TeachCoordianteSystemScale = scale;
            // By Plane's rule Normal·p = DistanceFromOrigin, the high plane is z = ZeroPosition.Z
            // and the low plane is z = ZeroPosition.Z - WorkspaceSize.Z.
            HighXYPlane = new Plane(new Vector3d(0, 0, 1), ZeroPosition.Z);
            LowXYPlane = new Plane(new Vector3d(0, 0, -1), -(ZeroPosition.Z - WorkspaceSize.Z));
            WorkspaceCenterPos = new Vector3d(zeroPosition.X + workspaceSize.X / 2, zeroPosition.Y + workspaceSize.Y / 2, zeroPosition.Z + workspaceSize.Z / 2);
        }


        /// <summary>
        /// Output Y comes from input z and output Z from input y; X is mirrored as in
        /// CurrentTeachPositionXWorkspaceConverted.
        /// </summary>
        public Vector3d TransformCoordinatesToWorkspace(double x, double y, double z)
        {
            var pos = new Vector3d
            {
                X = (WorkspaceSize.X - (x - ZeroPosition.X)) * TeachCoordianteSystemScale,
                Y = (z - ZeroPosition.Z) * TeachCoordianteSystemScale,
                Z = (y - ZeroPosition.Y) * TeachCoordianteSystemScale
            };
            return pos;
        }

        /// <summary>
        /// Divides by TeachCoordianteSystemScale, so a scale of 0 gives infinite coordinates.
        /// </summary>
        public Vector3d TransformCoordinatesTo3dSpace(double x, double y, double z)
        {
            var pos = new Vector3d()
            {
                X = ZeroPosition.X + (WorkspaceSize.X - (x / TeachCoordianteSystemScale)),
                Y = -ZeroPosition.Y + (WorkspaceSize.Y - (y / TeachCoordianteSystemScale)),
                Z = ZeroPosition.Z + z / TeachCoordianteSystemScale
            };

            return pos;
        }
        #endregion
    }
}
