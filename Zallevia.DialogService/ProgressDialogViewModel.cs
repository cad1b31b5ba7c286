using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

namespace Zallevia.DialogService
{
    /// <summary>
    /// State of a progress dialog. The dialog closes when <see cref="FireCompleted"/> is called.
    /// </summary>
    public class ProgressDialogViewModel : INotifyPropertyChanged
    {
        private string _caption;
        private string _message;
        private bool _isCancelCommandVisible;
        private bool _isProgressVisible;
        private ICommand _cancelCommand;
        private int _progressPercent;
        private int _completed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised once, on the thread that first calls <see cref="FireCompleted"/>.
        /// </summary>
        public event EventHandler Completed;

        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value); }
        }

        /// <summary>
        /// May be set from a worker thread; the binding carries the change to the UI thread.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public bool IsCancelCommandVisible
        {
            get { return _isCancelCommandVisible; }
            set { SetProperty(ref _isCancelCommandVisible, value); }
        }

        public bool IsProgressVisible
        {
            get { return _isProgressVisible; }
            set { SetProperty(ref _isProgressVisible, value); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set { SetProperty(ref _cancelCommand, value); }
        }

        /// <summary>
        /// 0 to 100. While it is 0 the progress bar runs without a value.
        /// </summary>
        public int ProgressPercent
        {
            get { return _progressPercent; }
            set { SetProperty(ref _progressPercent, value); }
        }

        /// <summary>
        /// True once <see cref="FireCompleted"/> was called, so a window that subscribes late still closes.
        /// </summary>
        internal bool IsCompleted
        {
            get { return Volatile.Read(ref _completed) == 1; }
        }

        /// <summary>
        /// Raises <see cref="Completed"/>. Callable from any thread; every call after the first does nothing.
        /// </summary>
        public void FireCompleted()
        {
            if (Interlocked.Exchange(ref _completed, 1) == 1)
            {
                return;
            }

            Completed?.Invoke(this, EventArgs.Empty);
        }

        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
