namespace Zallevia.Sequencer.UiToolBar.Views
{
    using System.Windows.Controls;

    using Microsoft.Practices.Prism.Mvvm;

    /// <summary>
    /// Interaction logic for ToolBarView.xaml
    /// </summary>
    public partial class ToolBarView : UserControl, IView
    {
        /// <summary>
        /// Initializes a new instance of the ToolBarView class.
        /// </summary>
        public ToolBarView()
        {
            this.InitializeComponent();

            // Prism's view model locator finds and sets this view's DataContext, so no view model
            // is passed in.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }

        public void Connect(int connectionId, object target)
        {
        }
    }
}
