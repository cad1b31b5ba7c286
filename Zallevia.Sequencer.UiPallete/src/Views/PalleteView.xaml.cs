/*
 * Builds the XAML content, then has Prism's ViewModelLocationProvider find the view model by
 * naming convention and set it as DataContext.
 */
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiPallete.Views
{
    /// <summary>
    ///     Interaction logic for PalleteView.xaml
    /// </summary>
    public partial class PalleteView : UserControl, IView
    {
        public PalleteView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
