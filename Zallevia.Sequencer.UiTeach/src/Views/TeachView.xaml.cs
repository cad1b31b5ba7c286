/*
 * Loads the control's XAML layout, then has Prism find and attach its view model.
 */
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiTeach.Views
{
    public partial class TeachView : UserControl, IView
    {
        public TeachView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the view model Prism finds becomes the
            // DataContext of the loaded XAML.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
