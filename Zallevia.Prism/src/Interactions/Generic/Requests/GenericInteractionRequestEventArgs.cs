/*
 * Carries the entity and both callbacks from a request to the trigger action that shows the
 * dialog; all three are fixed at construction.
 */
using System;

namespace Zallevia.Prism.Interactions.Generic.Requests
{
    public class GenericInteractionRequestEventArgs<T> : EventArgs
    {
        public Action CancelCallback { get; private set; }
        /// <summary>
        /// Callback receives the dialog's entity on OK; CancelCallback runs on any other close.
        /// </summary>
        public Action<T> Callback { get; private set; }
        public T Entity { get; private set; }

        public GenericInteractionRequestEventArgs( T entity, Action<T> callback,
                                                   Action cancelCallback) {
            CancelCallback = cancelCallback;
            Callback = callback;
            Entity = entity;
        }
    }
}
