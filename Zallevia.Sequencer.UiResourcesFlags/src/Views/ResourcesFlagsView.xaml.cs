/*
 * Builds the flags view from its XAML, then has Prism's ViewModelLocationProvider locate and
 * attach the view model by naming convention.
 */
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiResourcesFlags.Views
{
    /// <summary>
    ///     Interaction logic for ResourcesFlagsView.xaml
    /// </summary>
    public partial class ResourcesFlagsView : UserControl, IView
    {
        public ResourcesFlagsView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
