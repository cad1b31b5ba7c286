/*
 * Code-behind that loads its markup, then lets Prism's view model locator resolve a view model by
 * naming convention and set it as the DataContext.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesTimers.Views {
    /// <summary>
    ///     Interaction logic for ResourcesTimersView.xaml
    /// </summary>
    public partial class ResourcesTimersView : UserControl, IView {
        public ResourcesTimersView() {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
