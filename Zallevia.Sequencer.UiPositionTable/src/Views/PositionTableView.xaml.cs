/*
 * Code-behind of the position table view. It builds the XAML content and asks Prism's
 * ViewModelLocationProvider to attach a view model as its DataContext.
 */
using System.Windows.Controls;
using Zallevia.Prism.Base;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiPositionTable.Views
{
    /// <summary>
    /// Interaction logic for PositionTableView.xaml
    /// </summary>
    public partial class PositionTableView : UserControl, IView
    {
        public PositionTableView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
