/*
 * Code-behind for the outputs view that builds its XAML content and lets Prism's locator attach
 * the matching view model by convention.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesOutputs.Views
{
    /// <summary>
    /// Interaktionslogik für ResourcesOutputsView.xaml
    /// </summary>
    public partial class ResourcesOutputsView : IView
    {
        public ResourcesOutputsView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
