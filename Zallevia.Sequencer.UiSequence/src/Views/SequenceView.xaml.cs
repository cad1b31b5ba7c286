/*
 * Sets up a Prism view: builds the XAML content, then has Prism attach a view model as its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiSequence.Views
{
    /// <summary>
    ///     SequenceView.xaml 的交互逻辑
    /// </summary>
    public partial class SequenceView : IView
    {
        public SequenceView()
        {
            InitializeComponent();

            // Prism picks the view model type from this view's type by naming convention and sets
            // it through IView.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
