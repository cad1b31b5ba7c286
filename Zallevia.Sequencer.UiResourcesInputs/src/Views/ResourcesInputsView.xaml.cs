/*
 * Code-behind for the inputs view: it builds the XAML content, then lets Prism's locator attach
 * the matching view model as its data context.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesInputs.Views
{
    /// <summary>
    /// Interaction logic for ResourcesInputsView.xaml
    /// </summary>
    public partial class ResourcesInputsView : UserControl, IView
    {
        public ResourcesInputsView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
