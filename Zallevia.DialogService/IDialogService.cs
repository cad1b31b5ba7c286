using System.Threading.Tasks;
using System.Windows;

namespace Zallevia.DialogService
{
    /// <summary>
    /// Shows message, file and progress dialogs for view models, owned by a registered window.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Adds a window that may own the dialogs. A null window is ignored.
        /// </summary>
        void RegisterPotentialOwner(Window owner);

        /// <summary>
        /// Shows a message and returns the button the user chose. May be called from any thread.
        /// </summary>
        Task<DialogResult> ShowMessageDialogAsync(string message, string caption, DialogButton button, DialogIcon icon, object ownerViewModel = null);

        /// <summary>
        /// Lets the user pick a file to open; the chosen name is written to <see cref="FileDialogViewModel.FileName"/>.
        /// </summary>
        Task<DialogResult> ShowOpenFileDialogAsync(FileDialogViewModel vm, object ownerViewModel = null);

        /// <summary>
        /// Lets the user pick a file to save; the chosen name is written to <see cref="FileDialogViewModel.FileName"/>.
        /// </summary>
        Task<DialogResult> ShowSaveFileDialogAsync(FileDialogViewModel vm, object ownerViewModel = null);

        /// <summary>
        /// Shows a non-modal progress window that closes when the view model fires Completed. The
        /// task ends when the window has closed.
        /// </summary>
        Task ShowProgressDialogAsync(ProgressDialogViewModel vm, object ownerViewModel = null);
    }
}
