using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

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

        /// <summary>
        /// A click on the node the tree still highlights raises no SelectedItemChanged, though the
        /// view model may have selected another node since, so the clicked node is handed on here
        /// too. Clicks on buttons are handled before they get here.
        /// </summary>
        private void TreeViewOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var node = e.OriginalSource as DependencyObject;
            while (node != null && !(node is TreeViewItem))
            {
                node = node is Visual ? VisualTreeHelper.GetParent(node) : null;
            }
            if (node != null)
            {
                ((SelectionViewModel)DataContext).SelectedItem = ((TreeViewItem)node).DataContext as ITreeViewItem;
            }
        }
    }
}
