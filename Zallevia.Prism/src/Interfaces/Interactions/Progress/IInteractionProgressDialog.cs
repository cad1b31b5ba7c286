/*
 * Data-context contract for a progress dialog; InteractionProgressDialog pushes each
 * notification's step, message and title through the three setters.
 */
using System.ComponentModel;

namespace Zallevia.Prism.Interfaces.Interactions.Progress
{
    public interface IInteractionProgressDialog : INotifyPropertyChanged
    {
        int Step { get; set; }
        string Message { get; }
        string Title { get; }

        void SetProggessStep(int step);
        void SetProgressMessage(string message);
        void SetTitle( string title );
    }
}
