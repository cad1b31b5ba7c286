/*
 * Shows a message dialog as a full-screen overlay on the main window, relabels its No button
 * "Unload", and returns the dialog's result as a task. A pool thread posts creation of the dialog
 * to the window's dispatcher. It then blocks on a ManualResetEvent handed to the MessageDialog
 * until that event is signalled. Finally it posts removal of the overlay and returns the dialog's
 * Result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Zallevia.CustomWindow;
using Zallevia.CustomWindow.Dialogs;
using Zallevia.DialogService;

namespace Zallevia.Prism.Controls
{
    public class ZalleviaUnloadDialog : WindowsDialogService
    {
        public override Task<DialogResult> ShowMessageDialogAsync( string message,
                                                                   string caption,
                                                                   DialogButton button,
                                                                   DialogIcon icon,
                                                                   object ownerViewModel = null ) {
            // The owner must be an ZalleviaMainWindow. Otherwise this throws at once, before any
            // task starts.
            var window = FindOwner(ownerViewModel) as ZalleviaMainWindow;
            if (window == null )
                throw new Exception("Cannot find the main window instance");

            // The blocking wait runs on a pool thread rather than the UI thread, because the UI
            // dispatcher must stay free to build the dialog and run the code that signals the
            // event.
            return Task.Run(() => {
                var mre = new ManualResetEvent(false);

                MessageDialog dlg = null;
                window.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                              new DispatcherOperationCallback(
                                                  e => {
                                                      // dlg is assigned here on the UI thread and read on
                                                      // the pool thread only after WaitOne, once the
                                                      // dialog that received mre has signalled it.
                                                      dlg = new MessageDialog(
                                                           message, caption,
                                                           button, icon, mre);
                                                      var button2 =
                                                          (Button)dlg.FindName(
                                                               "ButtonNo");
                                                      // If the dialog has no element named ButtonNo, that
                                                      // button keeps its default label.
                                                      if (button2 != null)
                                                          button2.Content =
                                                              "Unload";
                                                      window.
                                                          AddFullScreenOverlay(dlg);
                                                      return null;
                                                  }), null);
                mre.WaitOne();
                // Removal is posted without waiting, so the result can be returned before the
                // overlay has left the window.
                window.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                              new DispatcherOperationCallback(
                                                  e => {
                                                      window.
                                                          RemoveFullScreenOverlay(dlg);
                                                      return null;
                                                  }), null);
                return dlg.Result;
            });
        }
    }
}
