using System;
using System.Windows;

namespace Zallevia.DialogService
{
    /// <summary>
    /// Non-modal window showing a <see cref="ProgressDialogViewModel"/>; it closes when the view
    /// model fires Completed.
    /// </summary>
    internal partial class ProgressDialogWindow : Window
    {
        private readonly ProgressDialogViewModel _viewModel;
        private bool _closed;

        public ProgressDialogWindow(ProgressDialogViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            _viewModel.Completed += ViewModelOnCompleted;

            // Completed may have fired before this window subscribed.
            if (_viewModel.IsCompleted)
            {
                Dispatcher.InvokeAsync(CloseOnce);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            _closed = true;
            _viewModel.Completed -= ViewModelOnCompleted;
            base.OnClosed(e);
        }

        /// <summary>
        /// Raised on the thread that fired Completed, so the close is queued on this window's thread.
        /// </summary>
        private void ViewModelOnCompleted(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(CloseOnce);
        }

        private void CloseOnce()
        {
            if (!_closed)
            {
                Close();
            }
        }
    }
}
