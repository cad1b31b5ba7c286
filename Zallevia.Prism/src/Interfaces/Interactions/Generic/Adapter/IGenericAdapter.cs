/*
 * Exposes the view model that holds an adapter's entity for binding.
 */
namespace Zallevia.Prism.Interfaces.Interactions.Generic.Adapter
{
    public interface IGenericAdapter<T>
    {
        IGenericViewModel<T> ViewModel { get; }

    }
}
