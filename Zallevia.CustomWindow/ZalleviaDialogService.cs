using System.Threading;
using System.Threading.Tasks;
using Zallevia.CustomWindow.Dialogs;
using Zallevia.DialogService;

namespace Zallevia.CustomWindow
{
    /// <summary>
    /// Dialog service that shows message dialogs as a <see cref="MessageDialog"/> overlay of the owner
    /// when the owner is a <see cref="ZalleviaMainWindow"/>, and as a MessageBox otherwise.
    /// </summary>
    public class ZalleviaDialogService : WindowsDialogService
    {
        /// <summary>
        /// May be called from any thread. The wait for the answer runs on a pool thread, so the UI
        /// thread stays free to show the dialog.
        /// </summary>
        public override Task<DialogResult> ShowMessageDialogAsync(string message, string caption, DialogButton button, DialogIcon icon, object ownerViewModel = null)
        {
            var window = FindOwner(ownerViewModel) as ZalleviaMainWindow;
            if (window == null)
            {
                return base.ShowMessageDialogAsync(message, caption, button, icon, ownerViewModel);
            }

            return Task.Run(() =>
            {
                using (var answered = new ManualResetEvent(false))
                {
                    var dialog = window.Dispatcher.Invoke(() =>
                    {
                        var messageDialog = new MessageDialog(message, caption, button, icon, answered);
                        window.AddFullScreenOverlay(messageDialog);
                        return messageDialog;
                    });

                    answered.WaitOne();

                    window.Dispatcher.InvokeAsync(() => window.RemoveFullScreenOverlay(dialog));
                    return dialog.Result;
                }
            });
        }
    }
}
