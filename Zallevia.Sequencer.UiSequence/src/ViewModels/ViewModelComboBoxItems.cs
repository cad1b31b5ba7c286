using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace Zallevia.Sequencer.UiSequence.ViewModels
{
    /// <summary>
    /// Ein Item für die ComboBox Auswahl des LogicComparators
    /// und ein zugehöriges ViewModel nach dem MVVM-Pattern.
    /// </summary>
    public class LogicComparatorComboBoxItem
    {
        private CommandType _model;
        public CommandType Model
        {
            get
            {
                return _model;
            }
        }
        public string DisplayString
        {
            get
            {
                if (_model == null)
                {
                    return "";
                }
                else
                {
                    return _model.Name;
                }
            }
        }

        public LogicComparatorComboBoxItem(CommandType model)
        {
            _model = model;
        }

        public override bool Equals(object otherObject)
        {
            if (!(otherObject is LogicComparatorComboBoxItem))
            {
                return false;
            }

            return Equals(otherObject as LogicComparatorComboBoxItem);
        }

        /// <summary>
        /// Same rule as the other items: equal when both models are null or their Names match.
        /// </summary>
        public bool Equals(LogicComparatorComboBoxItem otherItem)
        {
            if (otherItem.Model == null && Model == null)
            {
                return true;
            }
            if (otherItem.Model == null || Model == null)
            {
                return false;
            }

            return Model.Name == otherItem.Model.Name;
        }
    }

    /// <summary>
    /// Ein Item für die ComboBox Auswahl des CommandType
    /// und ein zugehöriges ViewModel nach dem MVVM-Pattern.
    /// </summary>
    public class CommandTypeComboBoxItem
    {
        private CommandType _model;
        public CommandType Model
        {
            get
            {
                return _model;
            }
        }
        public string DisplayString
        {
            get
            {
                if (_model == null)
                {
                    return "";
                }
                else
                {
                    return _model.Name;
                }
            }
        }

        public CommandTypeComboBoxItem(CommandType model)
        {
            _model = model;
        }

        public override bool Equals(object otherObject)
        {
            if (!(otherObject is CommandTypeComboBoxItem))
            {
                return false;
            }

            return Equals(otherObject as CommandTypeComboBoxItem);
        }

        /// <summary>
        /// Same rule as the other items: equal when both models are null or their Names match.
        /// </summary>
        public bool Equals(CommandTypeComboBoxItem otherItem)
        {
            if (otherItem.Model == null && Model == null)
            {
                return true;
            }
            if (otherItem.Model == null || Model == null)
            {
                return false;
            }

            return Model.Name == otherItem.Model.Name;
        }
    }

    /// <summary>
    /// Ein Item für die ComboBox Auswahl einer Ressource für den LogicComparator
    /// und ein zugehöriges ViewModel nach dem MVVM-Pattern.
    /// </summary>
    public class ResourceComboBoxItem : BindableBase
    {
        private IArgumentType _model;
        public IArgumentType Model
        {
            get
            {
                return _model;
            }
        }
        public string DisplayString
        {
            get
            {
                // A missing model shows as an empty entry instead of throwing.
                if(_model == null)
                {
                    return "";
                }else
                {
                    return _model.Name;
                }
            }
        }

        public ResourceComboBoxItem(IArgumentType model)
        {
            _model = model;
        }

        /// <summary>
        /// Call this after the wrapped resource's Name changes. The item does not watch its model,
        /// so the shown text stays stale until this runs.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged(nameof(DisplayString));
        }

        /// <summary>
        /// Returns false for null and for any object of another type, so only the typed overload
        /// compares models.
        /// </summary>
        public override bool Equals(object otherObject)
        {
            if (!(otherObject is ResourceComboBoxItem))
            {
                return false;
            }

            return Equals(otherObject as ResourceComboBoxItem);
        }

        /// <summary>
        /// Two items are equal when both wrap no model, or when both wrap the same resource, so two
        /// distinct resources with one name stay apart.
        /// </summary>
        public bool Equals(ResourceComboBoxItem otherItem)
        {
            if (otherItem.Model == null && Model == null)
            {
                return true;
            }
            if (otherItem.Model == null || Model == null)
            {
                return false;
            }

            return ReferenceEquals(Model, otherItem.Model);
        }
    }

    /// <summary>
    /// Ein Item für die Resource Type Filter ComboBox Auswahl des LogicComparators
    /// und ein zugehöriges ViewModel nach dem MVVM-Pattern.
    /// </summary>
    public class ResourceTypeFilterComboBoxItem
    {
        /// <summary>
        /// This class keeps default reference equality, unlike the items above, and both properties
        /// can be changed after construction.
        /// </summary>
        public string DisplayString { get; set; }
        public ArgumentTypes? ResourceType { get; set; }

        public ResourceTypeFilterComboBoxItem(string displayString, ArgumentTypes? resourceType = null)
        {
            DisplayString = displayString;
            ResourceType = resourceType;
        }
    }
}
