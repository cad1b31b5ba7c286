/*
 * Wraps one Input model as a list row, exposing its on-screen position, its name and its value
 * slot; the slot is shown zero-based while the model keeps it one-based.
 */
using System;
using System.Windows;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Type;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesInputs.ViewModels
{
    public class InputListElementViewModel : BindableBase
    {
        private int _displayIndex;

        private Input _model;
        private ResourceType _resourceType;

        public Input Model
        {
            get { return _model; }
        }

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set { SetProperty(ref _displayIndex, value); }
        }

        public string Name
        {
            get { return _model.Name; }
            set
            {
                // Blank or unchanged names are ignored, so no change notification fires for them.
                if (string.IsNullOrWhiteSpace(value)) return;
                if (_model.Name == value) return;
                _model.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public int ValueIndex
        {
            // Model indexes start at 1, so model Index 3 appears as ValueIndex 2.
            get { return _model.Index - 1; }
            set
            {
                if (_model.Index == value + 1) return; 
                // Reindexing goes through the resource type rather than writing the model
                // directly, passing the one-based slot back.
                _resourceType.SetNewIndex(_model, value + 1);
                OnPropertyChanged("ValueIndex");
            }
        }

        public InputListElementViewModel(Input model, ResourceType resourceType, int displayIndex)
        {
            _model = model;
            _resourceType = resourceType;
            _displayIndex = displayIndex;
        }

        /// <summary>
        /// Raises all three properties so bindings reread the model after changes made elsewhere.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged("ValueIndex");
            OnPropertyChanged("Name");
            OnPropertyChanged("DisplayIndex");
        }




    }
}
