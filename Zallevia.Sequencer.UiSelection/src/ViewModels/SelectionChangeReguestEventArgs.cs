/*
 * Carries the tree item a project row asks SelectionViewModel to select; null asks for the
 * selection to be cleared.
 */
using System;

namespace Zallevia.Sequencer.UiSelection.ViewModels
{
    public class SelectionChangeReguestEventArgs : EventArgs
    {
        public ITreeViewItem NewSelectedItem { get; set; }

        public SelectionChangeReguestEventArgs(ITreeViewItem newSelectedItem) : base()
        {
            this.NewSelectedItem = newSelectedItem;
        }
    }
}
