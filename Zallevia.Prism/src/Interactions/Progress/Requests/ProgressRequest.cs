/*
 * Raises progress notifications whose content is a ProgressMessage. ShowDialog sends step 0 with
 * the initialize flag set, and later SetProgressStep calls update the dialog already shown.
 */
using System;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Zallevia.Prism.Interactions.Progress.Requests
{
    public class ProgressRequest : InteractionRequest<Notification>
    {
        public void ShowDialog( string title, string message,
                                Action<Notification> callback )
        {
            SetProgressStep(0, message, title, callback, true);
        }

        /// <summary>
        /// init defaults to false, so only ShowDialog or an explicit true asks the view to add the
        /// dialog; the title goes into both the message and the notification.
        /// </summary>
        public void SetProgressStep(int step , string messgage = null, string title = null, Action<Notification> callback = null, bool init = false ) {
            var msg = new ProgressMessage
                      {
                          Title = title,
                          Message = messgage,
                          Step = step,
                          Initialize = init
                      };

            Raise(new Notification { Content = msg, Title = title }, callback);
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as InteractionProgressDialog, can read
        /// these values back out of the notification.
        /// </summary>
        internal class ProgressMessage
        {
            public string Title { get; set; }
            public string Message { get; set; }
            public int Step { get; set; }
            public bool Initialize { get; set; }
        }
    }
}
