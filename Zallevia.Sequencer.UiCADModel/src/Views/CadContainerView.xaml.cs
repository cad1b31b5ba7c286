/*
 * A WPF user control that attaches its view model by convention and publishes its visibility
 * through a shared event aggregator whenever that visibility changes.
 */
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiCADModel.Views
{
    /// <summary>
    /// Interaction logic for CadContainerView.xaml
    /// </summary>
    public partial class CadContainerView : UserControl, IView
    {
      private EventAggregator _eventAggregator;

      public CadContainerView(EventAggregator eventAggregator)
      {
        InitializeComponent();
        _eventAggregator = eventAggregator;
        ViewModelLocationProvider.AutoWireViewModelChanged(this);
      }

      private void CadContainerView_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
        // Subscribers receive the control's current IsVisible value as a bool, so true means the
        // control is now shown and false means it is hidden.
        _eventAggregator.GetEvent<Teach3dAreaVisibleChangedEvent>().Publish(this.IsVisible);
      }
    }
}
