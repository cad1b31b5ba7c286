/*
 * Wraps one Output entity as a list row for binding. It turns the one-based model Index into a
 * zero-based ValueIndex and the boolean Value into 0 or 1. Change notifications are raised only
 * when the model really changes.
 */
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Type;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesOutputs.ViewModels
{
    public class OutputListElementViewModel : BindableBase
    {
        private int _displayIndex;

        private Output _model;

        private ResourceType _resourceType;

        public Output Model => _model;

        public int DisplayIndex
        {
            get => _displayIndex;
            set => SetProperty(ref _displayIndex, value);
        }

        public string Name
        {
            get => _model.Name;
            set
            {
                // Blank or whitespace names are ignored, so the model keeps its old name and no
                // notification is raised.
                if (string.IsNullOrWhiteSpace(value)) return;
                if (_model.Name == value) return;
                _model.Name = value;
                OnPropertyChanged();
            }
        }

        public int ValueIndex
        {
            // Example: a model Index of 3 is shown as ValueIndex 2.
            get => _model.Index - 1;
            set
            {
                if (_model.Index == value + 1) return;
                // The index change goes through the resource type instead of the model. Setting
                // ValueIndex 4 asks for model Index 5, while setting the current value again
                // returns early.
                _resourceType.SetNewIndex(_model, value + 1);
                OnPropertyChanged();
            }
        }

        public int DefaultValue
        {
            get => _model.Value ? 1 : 0;
            set
            {
                // Any nonzero value counts as true, so setting 5 stores true and reads back as 1.
                if (_model.Value == (value != 0)) return;
                _model.Value = value != 0;
                OnPropertyChanged();
            }
        }

        public OutputListElementViewModel(Output model, ResourceType resourceType, int displayIndex)
        {
            _resourceType = resourceType;
            _model = model;
            _displayIndex = displayIndex;
        }

        /// <summary>
        /// Re-raises notifications for values that may have been changed on the model from
        /// elsewhere.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged("ValueIndex");
            OnPropertyChanged("Name");
            OnPropertyChanged("DisplayIndex");
        }
    }
}
