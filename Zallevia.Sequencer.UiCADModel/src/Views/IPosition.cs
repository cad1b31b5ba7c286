using System.ComponentModel;

namespace Zallevia.Sequencer.UiCADModel.Views
{
    /// <summary>
    /// Interface for a position, has X, Y and Z
    /// </summary>
    public interface IPosition : INotifyPropertyChanged
    {

        /// <summary>
        /// Position X
        /// </summary>
        double X { get; }
        
        /// <summary>
        /// Position Y
        /// </summary>
        double Y { get; }

        /// <summary>
        /// Position Z
        /// </summary>
        double Z { get; }


    }
}
