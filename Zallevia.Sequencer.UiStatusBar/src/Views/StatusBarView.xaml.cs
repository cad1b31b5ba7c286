namespace Zallevia.Sequencer.UiStatusBar.Views
{
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Practices.Prism.Mvvm;

    public partial class StatusBarView : UserControl, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusBarView"/> class.
        /// </summary>
        public StatusBarView()
        {
            this.InitializeComponent();

            // Prism finds StatusBarViewModel by naming convention, resolves it and sets it as
            // DataContext.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
