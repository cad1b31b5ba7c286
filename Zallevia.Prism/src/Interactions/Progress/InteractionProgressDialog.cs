/*
 * A Grid trigger action that shows and updates a progress dialog from progress notifications. Each
 * notification pushes its step, message and title into the dialog's data context. If no dialog is
 * on the grid and the message is an initializing one, the configured Dialog is added over the
 * whole grid. It gets a one-shot Closed handler that removes it and runs the request callback.
 * Later steps, while a dialog is present, only update its text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Zallevia.Prism.Interactions.Progress.Requests;
using Zallevia.Prism.Interfaces.Interactions.Progress;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Zallevia.Prism.Interactions.Progress
{
    public class InteractionProgressDialog : TriggerAction<Grid>
    {
        private static readonly DependencyProperty DialogProperty = DependencyProperty.Register("Dialog", typeof(InteractionDialogBase), typeof(InteractionProgressDialog), new PropertyMetadata(null));

        public InteractionDialogBase Dialog
        {
            get { return (InteractionDialogBase)GetValue(DialogProperty); }
            set { SetValue(DialogProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            //show dialog
            var context = parameter as InteractionRequestedEventArgs;
            if (context == null)
            {
                return;
            }

            var notification = context.Context;
            
            var dialog = InteractionDialogBase.FindDialog(AssociatedObject);
            SetDialog(notification, context.Callback, dialog);
        }

        private void SetDialog( INotification notification, Action callback,
                                UIElement element )
        {
            // Content that is not a ProgressMessage, such as the plain notification from
            // CloseRequest, gives null here and leaves the text unchanged.
            var msg = notification.Content as ProgressRequest.ProgressMessage;

            SetMessage(msg);

            // When a dialog is already on the grid, the call only refreshes its text and this
            // callback is not wired; only the callback from the showing notification runs on
            // close.
            if (element == null)
            {
                EventHandler handler = null;
                handler = ( s, e ) =>
                {
                    Dialog.Closed -= handler;
                    AssociatedObject.Children.Remove(Dialog);
                    // This is the callback that came with the showing notification; it runs after
                    // the dialog has been removed from the grid.
                    callback();
                };

                // A null message also shows the dialog, with no text set. A step raised with init
                // false while no dialog is present is dropped.
                if (msg == null || msg.Initialize)
                {
                    Dialog.Closed += handler;
                    Dialog.SetValue(Grid.RowSpanProperty, AssociatedObject.RowDefinitions.Count == 0 ? 1 : AssociatedObject.RowDefinitions.Count);
                    Dialog.SetValue(Grid.ColumnSpanProperty, AssociatedObject.ColumnDefinitions.Count == 0 ? 1 : AssociatedObject.ColumnDefinitions.Count);
                    AssociatedObject.Children.Add(Dialog);
                }
            }
        }

        private void SetMessage( ProgressRequest.ProgressMessage msg )
        {
            var dialog = Dialog.DataContext as IInteractionProgressDialog;
            if (dialog == null || msg == null )
            {
                return;
            }

            dialog.SetProggessStep(msg.Step);
            dialog.SetProgressMessage(msg.Message);
            dialog.SetTitle(msg.Title);
        }
    }
}
