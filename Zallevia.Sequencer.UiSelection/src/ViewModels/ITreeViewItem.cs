/*
 * Declares what a tree node exposes: whether it is a project or a sequence, Prism commands for
 * deleting children, editing and hover tracking, and state for renaming, focus and unsaved
 * changes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Zallevia.Sequencer.UiSelection.ViewModels
{
    public interface ITreeViewItem
    {

        /// <summary>
        /// The item to delete is passed as the command parameter.
        /// </summary>
        DelegateCommand<ITreeViewItem> DeleteChildCommand { get; }
        DelegateCommand EditCommand { get; }
        DelegateCommand EndEditCommand { get; }
        DelegateCommand SetMouseOverItemTrueCommand { get; }
        DelegateCommand SetMouseOverItemFalseCommand { get; }
        ObservableCollection<SequenceItemViewModel> SubSequences { get; }
        string Name { get; }
        /// <summary>
        /// Settable, unlike the read-only Name.
        /// </summary>
        string EditTempName { get; set; }
        bool IsProject { get; }
        bool IsSequence { get; }
        bool HasUnsavedChanges { get; }
        bool HasProjectUnsavedChanges { get; }
        bool EditModeActive { get; set; }
        bool HasFocus { get; set; }
        bool HasFocusOrIsHovered { get; }
    }
}
