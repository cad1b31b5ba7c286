using System.Windows.Controls;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Zallevia.Prism.Interactions.Progress
{
    /// <summary>
    /// Removes the open dialog from the grid. Parameters that are not interaction request arguments
    /// are ignored.
    /// </summary>
    public class InteractionCloseDialog : TriggerAction<Grid>
    {
        protected override void Invoke( object parameter )
        {
            var context = parameter as InteractionRequestedEventArgs;
            if (context == null)
            {
                return;
            }

            var notification = context.Context;

            var dialog = InteractionDialogBase.FindDialog(AssociatedObject);
            // Nothing happens if no dialog is shown. Closing the dialog lets its Closed handler
            // detach itself and end the showing once, before the dialog is removed.
            if (dialog != null)
            {
                ((InteractionDialogBase)dialog).Close();
                AssociatedObject.Children.Remove(dialog);
            }
        }    
    }
}
