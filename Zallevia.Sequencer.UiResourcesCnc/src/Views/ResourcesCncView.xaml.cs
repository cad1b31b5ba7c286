/*
 * Code-behind for the CNC resource view: it builds the XAML content, then asks Prism's view model
 * locator to attach this view's view model by convention.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesCnc.Views
{
    /// <summary>
    /// Interaction logic for ResourcesCncView.xaml
    /// </summary>
    public partial class ResourcesCncView : UserControl, IView
    {
        public ResourcesCncView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
