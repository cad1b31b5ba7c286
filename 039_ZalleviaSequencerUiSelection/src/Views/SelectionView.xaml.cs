using System.Windows.Controls;

namespace Zallevia.Sequencer.UiSelection.Views
{
    using Microsoft.Practices.Prism.Mvvm;

    public partial class SelectionView : UserControl, IView
    {
        public SelectionView()
        {
            this.InitializeComponent();

            // Prism sets the DataContext to the view model it resolves by naming convention.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
