/*
 * Builds the test view's controls and lets Prism's view model locator attach its view model as the
 * DataContext, found by naming convention.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiTest.Views
{
    public partial class TestView : UserControl, IView
    {
        public TestView()
        {
            InitializeComponent();

            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
