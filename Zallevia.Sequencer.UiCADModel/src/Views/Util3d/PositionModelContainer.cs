/*
 * Keeps a SolidModel at the 3D-space location of an IPosition, converted through MachineWorkSpace,
 * both on construction and whenever the position raises PropertyChanged.
 */
using System.ComponentModel;
using OGLEngine.Entities;
using OpenTK;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class PositionModelContainer
    {
        private MachineWorkSpace _machineWorkSpace;

        public PositionModelContainer(IPosition position, SolidModel model, MachineWorkSpace machineWorkSpace)
        {
            this.Position = position;
            this.Model3d = model;
            _machineWorkSpace = machineWorkSpace;

            Position.PropertyChanged += PositionOnPropertyChanged;
            var modelPos = _machineWorkSpace.TransformCoordinatesTo3dSpace(Position.X, Position.Y, Position.Z);

            // ToIdentity runs first, so the translation replaces any earlier transform (such as
            // the pool's parking offset) instead of adding to it.
            Model3d.Transform.ToIdentity().Translate((float)modelPos.X, (float)modelPos.Y, (float)modelPos.Z);
        }

        /// <summary>
        /// Reacts to any property name and always recomputes from all three coordinates.
        /// </summary>
        private void PositionOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var modelPos = _machineWorkSpace.TransformCoordinatesTo3dSpace(Position.X, Position.Y, Position.Z);

            Model3d.Transform.ToIdentity().Translate((float)modelPos.X, (float)modelPos.Y, (float)modelPos.Z);
        }

        #region public members

        public SolidModel Model3d { get; set; }

        public IPosition Position { get; set; }

        #endregion
    }
}
