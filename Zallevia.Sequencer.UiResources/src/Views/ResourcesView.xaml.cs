/*
 * View whose constructor loads its XAML first and then asks Prism's ViewModelLocationProvider to
 * create and attach its view model.
 */
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiResources.Views
{
    /// <summary>
    /// Interaktionslogik für ResourcesView.xaml
    /// </summary>
    public partial class ResourcesView : UserControl, IView
    {
        public ResourcesView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
