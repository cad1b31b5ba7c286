/*
 * Raises an empty notification that asks the view to close a shown progress dialog.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Zallevia.Prism.Interactions.Progress.Requests
{
    public class CloseRequest : InteractionRequest<Notification>
    {
        public void Close()
        {
            Raise(new Notification());
        }
    }
}
