/*
 * Shows a message dialog as a full-screen overlay on the main window, with Yes relabelled Delete
 * and No relabelled Unload. A pool thread queues the UI work on the window's dispatcher and waits
 * on a ManualResetEvent that only the dialog receives. It then queues removal of the overlay and
 * returns the dialog's result.
 */
using Zallevia.CustomWindow;
using Zallevia.CustomWindow.Dialogs;
using Zallevia.DialogService;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Zallevia.Sequencer.UiSelection.Views
{
    public class
        ZalleviaDeleteUnloadDialog : WindowsDialogService
    {
        public override Task<DialogResult> ShowMessageDialogAsync(string message, string caption, DialogButton button, DialogIcon icon, object ownerViewModel = null)
        {
            var owner = FindOwner(ownerViewModel);

            var window = owner as ZalleviaMainWindow;

            // Thrown before any task exists, so the caller gets the exception directly rather than
            // through the task.
            if (window == null)
            {
                throw new Exception("Cannot find the main window instance");
            }

            var task = Task.Run<DialogResult>(() => {
                var mre = new ManualResetEvent(false);
                MessageDialog dlg = null;

                window.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                {
                    dlg = new MessageDialog(message, caption, button, icon, mre);

                    var yesButton = (Button)dlg.FindName("ButtonYes");
                    var noButton = (Button)dlg.FindName("ButtonNo");
                    var cancelButton = (Button)dlg.FindName("ButtonCancel");

                    // FindName returns null for a button the dialog lacks, so a missing button is
                    // simply not relabelled.
                    if(noButton != null)
                    {
                        noButton.Content = "Unload";
                    }
                    if (yesButton != null)
                    {
                        yesButton.Content = "Delete";
                    }

                    window.AddFullScreenOverlay(dlg);
                    return null;
                }), null);

                // Blocks this pool thread, not the UI thread, until the dialog sets the event it
                // was given.
                mre.WaitOne();

                window.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                {
                    window.RemoveFullScreenOverlay(dlg);
                    return null;
                }), null);

                // Removal of the overlay is only queued, so the result may be returned before the
                // overlay is gone.
                return dlg.Result;
            });
            
            return task;
        }
    }
}
