/*
 * Builds the XAML view and lets Prism's view model locator attach the matching view model as its
 * data context by naming convention.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesReals.Views
{
    /// <summary>
    /// Interaction logic for ResourcesRealsView.xaml
    /// </summary>
    public partial class ResourcesRealsView : UserControl, IView
    {
        public ResourcesRealsView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
