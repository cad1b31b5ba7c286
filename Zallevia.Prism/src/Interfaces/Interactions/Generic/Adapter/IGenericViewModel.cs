/*
 * A generic interaction view that also exposes its entity as a property with change notification.
 */
using System.ComponentModel;

namespace Zallevia.Prism.Interfaces.Interactions.Generic.Adapter
{
    public interface IGenericViewModel<T> : IGenericInteractionView<T>, INotifyPropertyChanged
    {
        T Entity { get; set; }

    }
}
