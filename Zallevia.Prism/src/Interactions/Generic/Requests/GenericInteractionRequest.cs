/*
 * Lets a view model ask a view for a generic interaction by raising an event that carries the
 * entity and its OK and cancel callbacks.
 */
using System;
using Zallevia.Prism.Interfaces.Interactions.Generic.Request;

namespace Zallevia.Prism.Interactions.Generic.Requests
{
    public class GenericInteractionRequest<T> : IGenericInteractionRequest<T>
    {
        public event EventHandler<GenericInteractionRequestEventArgs<T>> Raised;

        public void Raise(T entity, Action<T> callback, Action cancelCallback)
        {
            // With no subscriber nothing happens, and neither callback ever runs.
            if (Raised != null)
                Raised(this, new GenericInteractionRequestEventArgs<T>(entity, callback, cancelCallback));
        }
    }
}
