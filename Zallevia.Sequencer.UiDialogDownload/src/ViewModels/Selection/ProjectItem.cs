/*
 * Selectable wrapper around a Project for the selection list. It exposes a bindable name and a
 * three-state IsSelected, and raises IsSelectedChanged after each real change in selection.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels.Selection
{
    public class ProjectItem : BindableBase
    {
        private string _name;
        private bool? _selected;
        private Project _model;

        public Project Model
        {
            get { return _model; }
        }

        public event EventHandler IsSelectedChanged;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public bool IsProject => true;

        public bool? IsSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                // The equality check stops the event from firing when the same value is assigned
                // again. SetProperty raises PropertyChanged before IsSelectedChanged runs.
                if (_selected != value)
                {
                    SetProperty(ref _selected, value);
                    IsSelectedChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public ProjectItem(Project item)
        {
            // Starts unselected as false, not null.
            _selected = false;
            _model = item;
        }
    }
}
