/*
 * Offset table control. After building its XAML it lets Prism's view model locator pick and assign
 * its view model; the explicit IView.DataContext forwards to the control's own DataContext.
 */
using Microsoft.Practices.Prism.Mvvm;
using System.Windows;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiOffsetTable.Views
{
    /// <summary>
    ///     Interaction logic for OffsetTableView.xaml
    /// </summary>
    public partial class OffsetTableView : UserControl, IView
    {
        public OffsetTableView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
