/*
 * Code-behind for the layout sequence content view, which only builds the XAML and then attaches
 * its view model.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiLayoutSequenceContent.Views
{
    /// <summary>
    /// Interaction logic for LayoutSequenceContentView.xaml
    /// </summary>
    public partial class LayoutSequenceContentView : UserControl, IView
    {
        public LayoutSequenceContentView()
        {
            InitializeComponent();
            // Uses Prism's naming convention to resolve the matching view model and set it as the
            // DataContext.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
