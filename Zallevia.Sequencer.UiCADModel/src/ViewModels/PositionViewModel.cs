/*
 * Wraps one Position entity as a bindable point. The constructor copies X, Y and Z and subscribes
 * to the entity's ArgumentChange. After that, every change event, or an explicit Update call,
 * copies the three values again through the notifying setters.
 */
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.UiCADModel.Views;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiCADModel.ViewModels
{
    /// <summary>
    /// Represents a position 
    /// </summary>
    public class PositionViewModel : BindableBase, IPosition
    {
        private Position _positionArgumentType;

        public Position Model { get { return _positionArgumentType; } }

        private double _x;
        private double _y;
        private double _z;

        public double X { get { return _x; } set { SetProperty(ref _x, value); } }
        public double Y { get { return _y; } set { SetProperty(ref _y, value); } }
        public double Z { get { return _z; } set { SetProperty(ref _z, value); } }

        /// <summary>
        /// Constructor of a position object
        /// </summary>
        /// <param name="positionArgumentType">the <see cref="Position"/> argument</param>
        public PositionViewModel(Position positionArgumentType)
        {
            _positionArgumentType = positionArgumentType;
            // The subscription comes before the copies, and the fields are written directly here,
            // so construction raises no PropertyChanged.
            _positionArgumentType.ArgumentChange += PositionArgumentTypeOnArgumentChange;
            _x = _positionArgumentType.X;
            _y = _positionArgumentType.Y;
            _z = _positionArgumentType.Z;
        }

        /// <summary>
        /// Each setter notifies only if its value differs, so an unchanged axis raises nothing.
        /// </summary>
        public void Update()
        {
            X = _positionArgumentType.X;
            Y = _positionArgumentType.Y;
            Z = _positionArgumentType.Z;
        }

        private void PositionArgumentTypeOnArgumentChange(object sender, Entities.Events.ArgumentChangeEventArgs argumentChangeEventArgs)
        {
            Update();
        }
    }
}
