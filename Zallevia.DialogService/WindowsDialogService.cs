using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Zallevia.DialogService
{
    /// <summary>
    /// Dialog service on the standard Windows dialogs: MessageBox, the Win32 file dialogs and a
    /// small progress window. Each dialog runs on the dispatcher of its owner window.
    /// </summary>
    public class WindowsDialogService : IDialogService
    {
        private readonly List<Window> _owners = new List<Window>();

        /// <summary>
        /// Adds a window that may own the dialogs. A null window is ignored.
        /// </summary>
        public void RegisterPotentialOwner(Window owner)
        {
            if (owner == null)
            {
                return;
            }

            lock (_owners)
            {
                if (!_owners.Contains(owner))
                {
                    _owners.Add(owner);
                }
            }
        }

        /// <summary>
        /// Shows a MessageBox on the owner's dispatcher. May be called from any thread.
        /// </summary>
        public virtual Task<DialogResult> ShowMessageDialogAsync(string message, string caption, DialogButton button, DialogIcon icon, object ownerViewModel = null)
        {
            var owner = FindOwner(ownerViewModel);

            return InvokeAsync(owner, () =>
            {
                var result = owner != null
                    ? MessageBox.Show(owner, message, caption, ToMessageBoxButton(button), ToMessageBoxImage(icon))
                    : MessageBox.Show(message, caption, ToMessageBoxButton(button), ToMessageBoxImage(icon));
                return ToDialogResult(result);
            });
        }

        public Task<DialogResult> ShowOpenFileDialogAsync(FileDialogViewModel vm, object ownerViewModel = null)
        {
            var owner = FindOwner(ownerViewModel);

            return InvokeAsync(owner, () => ShowFileDialog(new OpenFileDialog(), vm, owner));
        }

        public Task<DialogResult> ShowSaveFileDialogAsync(FileDialogViewModel vm, object ownerViewModel = null)
        {
            var owner = FindOwner(ownerViewModel);

            return InvokeAsync(owner, () => ShowFileDialog(new SaveFileDialog(), vm, owner));
        }

        /// <summary>
        /// Shows the progress window and returns at once; the task ends when the window has closed.
        /// </summary>
        public Task ShowProgressDialogAsync(ProgressDialogViewModel vm, object ownerViewModel = null)
        {
            var owner = FindOwner(ownerViewModel);

            return InvokeAsync(owner, () =>
            {
                var closed = new TaskCompletionSource<object>();
                var window = new ProgressDialogWindow(vm);

                // Owner can only be set to a window that has been shown.
                if (owner != null && new WindowInteropHelper(owner).Handle != IntPtr.Zero)
                {
                    window.Owner = owner;
                }

                window.Closed += (sender, e) => closed.TrySetResult(null);
                window.Show();
                return (Task)closed.Task;
            }).Unwrap();
        }

        /// <summary>
        /// The registered owner whose DataContext is <paramref name="ownerViewModel"/>, else the first
        /// registered owner, else the application's main window. Callable from any thread.
        /// </summary>
        protected Window FindOwner(object ownerViewModel)
        {
            Window[] owners;
            lock (_owners)
            {
                owners = _owners.ToArray();
            }

            if (ownerViewModel != null)
            {
                foreach (var owner in owners)
                {
                    if (ReferenceEquals(OnDispatcher(owner.Dispatcher, () => owner.DataContext), ownerViewModel))
                    {
                        return owner;
                    }
                }
            }

            if (owners.Length > 0)
            {
                return owners[0];
            }

            var application = Application.Current;
            return application == null ? null : OnDispatcher(application.Dispatcher, () => application.MainWindow);
        }

        private static DialogResult ShowFileDialog(FileDialog dialog, FileDialogViewModel vm, Window owner)
        {
            dialog.Title = vm.Title;
            dialog.InitialDirectory = vm.InitialDirectory;
            dialog.Filter = vm.Filter;
            dialog.FileName = vm.FileName ?? string.Empty;
            dialog.CheckFileExists = vm.CheckFileExists;
            dialog.CheckPathExists = vm.CheckPathExists;
            dialog.AddExtension = vm.AddExtension;

            var shown = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (shown != true)
            {
                return DialogResult.Cancel;
            }

            vm.FileName = dialog.FileName;
            return DialogResult.OK;
        }

        /// <summary>
        /// Queues the function on the owner's (else the application's) dispatcher. Without either
        /// it runs at once on the calling thread.
        /// </summary>
        private static Task<T> InvokeAsync<T>(Window owner, Func<T> function)
        {
            var dispatcher = owner != null ? owner.Dispatcher : Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                return Task.FromResult(function());
            }

            return dispatcher.InvokeAsync(function).Task;
        }

        private static T OnDispatcher<T>(Dispatcher dispatcher, Func<T> function)
        {
            return dispatcher.CheckAccess() ? function() : dispatcher.Invoke(function);
        }

        private static MessageBoxButton ToMessageBoxButton(DialogButton button)
        {
            switch (button)
            {
                case DialogButton.YesNo:
                    return MessageBoxButton.YesNo;
                case DialogButton.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                default:
                    return MessageBoxButton.OK;
            }
        }

        private static MessageBoxImage ToMessageBoxImage(DialogIcon icon)
        {
            switch (icon)
            {
                case DialogIcon.Question:
                    return MessageBoxImage.Question;
                case DialogIcon.Warning:
                    return MessageBoxImage.Warning;
                case DialogIcon.Error:
                    return MessageBoxImage.Error;
                default:
                    return MessageBoxImage.Information;
            }
        }

        private static DialogResult ToDialogResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK:
                    return DialogResult.OK;
                case MessageBoxResult.Yes:
                    return DialogResult.Yes;
                case MessageBoxResult.No:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }
    }
}
