/*
 * Hosts the integer resources view, and the locator attaches its view model automatically once the
 * XAML has loaded.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesIntegers.Views
{
	public partial class ResourcesIntegersView : UserControl, IView
	{
		public ResourcesIntegersView()
		{
			this.InitializeComponent();
			ViewModelLocationProvider.AutoWireViewModelChanged(this);
		}
	}
}
