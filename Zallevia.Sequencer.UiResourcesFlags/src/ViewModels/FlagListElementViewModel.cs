/*
 * Wraps one Flag model as a bindable list row. Name and DefaultValue read and write straight
 * through to the model and raise a change notification only when the stored value really changes.
 * DisplayIndex is kept here, not in the model, as the 1-based row number the owning list assigns,
 * while Index comes from the model.
 */
using System.Xml.Serialization;
using Zallevia.Sequencer.Entities.Logic.Type;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesFlags.ViewModels
{
    public class FlagListElementViewModel : BindableBase
    {
        private int _displayIndex;

        public Flag Model { get; }

        public int Index {
            get
            {
                return Model.Index;
            }
        }

        public int DisplayIndex
        {
            get
            {
                return _displayIndex;
            }
            set
            {
                SetProperty(ref _displayIndex , value);
            }
        }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                if (Model.Name == value)
                {
                    return;
                }
                Model.Name = value;
                OnPropertyChanged();
            }
        }

        public int DefaultValue
        {
            get
            {
                return Model.Value ? 1 : 0;
            }
            set {
                // Any nonzero value counts as true, so 0 maps to false and 1 or 5 map to true;
                // reading back always yields 0 or 1, matching positions in a false/true choice
                // list.
                var boolValue = value == 0 ? false : true;
                if (Model.Value == boolValue)
                {
                    return;
                }
                Model.Value = boolValue;
                OnPropertyChanged();
            }
        }

        public FlagListElementViewModel(Flag model, int displayIndex)
        {
            Model = model;
            _displayIndex = displayIndex;
        }

        public  void Update()
        {
            OnPropertyChanged("ValueIndex");
            OnPropertyChanged("Name");
            OnPropertyChanged("DisplayIndex");
        }
    }
}
