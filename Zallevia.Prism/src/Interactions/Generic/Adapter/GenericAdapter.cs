/*
 * Wraps a newly created GenericViewModel and forwards entity reads and writes to it.
 */
using Zallevia.Prism.Interfaces.Interactions.Generic.Adapter;

namespace Zallevia.Prism.Interactions.Generic.Adapter
{
    public class GenericAdapter<T> : IGenericAdapter<T>
    {
        private readonly IGenericViewModel<T> _viewModel;

        public IGenericViewModel<T> ViewModel
        {
            get { return _viewModel; }
        }

        /// <summary>
        /// Each adapter creates and owns its own view model; the ViewModel property exposes that
        /// same instance.
        /// </summary>
        public GenericAdapter()
        {
            _viewModel = new GenericViewModel<T>();
        }

        public void SetEntity( T entity )
        {
            ViewModel.SetEntity(entity);
        }

        public T GetEntity()
        {
            return ViewModel.GetEntity();
        }
    }
}
