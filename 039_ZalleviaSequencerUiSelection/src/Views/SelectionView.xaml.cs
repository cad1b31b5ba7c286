using System.Windows;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiSelection.Views
{
    using Microsoft.Practices.Prism.Mvvm;
    using Zallevia.Sequencer.UiSelection.ViewModels;

    public partial class SelectionView : UserControl, IView
    {
        public SelectionView()
        {
            this.InitializeComponent();

            // Prism sets the DataContext to the view model it resolves by naming convention.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }

        /// <summary>
        /// TreeView.SelectedItem cannot be bound, so the selected node is handed to the view model
        /// here.
        /// </summary>
        private void TreeViewOnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((SelectionViewModel)DataContext).SelectedItem = e.NewValue as ITreeViewItem;
        }
    }
}
