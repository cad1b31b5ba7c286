/*
 * An event a view subscribes to so it can show a generic interaction with the raised entity and
 * callbacks.
 */
using System;
using Zallevia.Prism.Interactions.Generic.Requests;

namespace Zallevia.Prism.Interfaces.Interactions.Generic.Request
{
    public interface IGenericInteractionRequest<T>
    {
        event EventHandler<GenericInteractionRequestEventArgs<T>> Raised;
    }
}
