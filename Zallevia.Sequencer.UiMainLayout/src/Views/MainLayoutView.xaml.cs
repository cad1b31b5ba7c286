/*
 * Code-behind for the main layout view: builds the XAML content, then has Prism's locator attach
 * its view model.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiMainLayout.Views
{
    /// <summary>
    /// Interaktionslogik für MainLayoutView.xaml
    /// </summary>
    public partial class MainLayoutView : IView
    {
        public MainLayoutView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
