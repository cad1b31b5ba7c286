/*
 * Drives one condition row of a sequence line. The row's index picks which of the SequenceLine's
 * three condition slots it reads and writes, and for rows 1 and 2 which logic connection. Resource
 * and comparator choices come from the line's Table, and each narrows the other: picking a
 * resource resets the slot's argument type and value and reloads the comparators, while picking a
 * comparator reloads the resources. Earlier selections are kept when they are still offered. Typed
 * values are checked per argument type, and failures are reported through INotifyDataErrorInfo
 * under the property name.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Zallevia.Sequencer.UiSequence.ViewModels
{
    /// <summary>
    /// Binds a row index from 0 to 2 to one condition slot of a SequenceLine. With any other index,
    /// Value reads return an empty string and Value writes change nothing.
    /// </summary>
    public class ConditionListItemViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Row position 0, 1 or 2. It selects the condition slot and, for 1 and 2, Logic1 or
        /// Logic2. After construction it changes only through UpdateIndex.
        /// </summary>
        private int _index;
        private bool _isParentSelected;
        private double _tmpValue;

        /// <summary>
        /// Each row writes only the slot and the connection that belong to its current index.
        /// </summary>
        private SequenceLine _model;

        private ResourceComboBoxItem _selectedResource;
        private LogicComparatorComboBoxItem _selectedLogicComparatorComboBoxItem;
        private CommandTypeComboBoxItem _selectedLogicConnection;

        /// <summary>
        /// Combo box items per resource type. UpdateConditionResources rebuilds them and
        /// OnResourceTypeChange keeps them current; ConditionResources either concatenates these
        /// lists or picks one of them.
        /// </summary>
        private Dictionary<ArgumentTypes, ObservableCollection<ResourceComboBoxItem>> _resourceTypesDict;
        /// <summary>
        /// The ResourceType objects whose ResourceTypeChange event this row is subscribed to, kept
        /// so the next rebuild can unsubscribe from exactly these.
        /// </summary>
        private List<ResourceType> _resourceTypes;

        private ResourceTypeFilterComboBoxItem _selectedResourceTypeFilter;

        public ObservableCollection<ResourceTypeFilterComboBoxItem> ResourceTypeFilters { get; set; }

        public ResourceTypeFilterComboBoxItem SelectedResourceTypeFilter
        {
            get { return _selectedResourceTypeFilter; }
            set
            {
                // Any change of filter raises ConditionResources, because that list is computed
                // from the filter on every read.
                if (SetProperty(ref _selectedResourceTypeFilter, value))
                {
                    RaisePropertyChanged(nameof(ConditionResources));
                }
            }
        }

        /// <summary>
        /// Returns a new collection on each read. It starts with one item whose model is null, the
        /// empty choice. Then come the cached items of every type when there is no filter or the
        /// "All" filter (null type) is set, or only those of the filtered type. For example, with
        /// two types holding two items each and no filter, the result has five items.
        /// </summary>
        public ObservableCollection<ResourceComboBoxItem> ConditionResources
        {
            get
            {
                var resultList = new ObservableCollection<ResourceComboBoxItem>();
                // A fresh empty-choice item is created on every read, so a stored reference to it
                // never equals the one in a later list; the matching code compares models instead.
                resultList.Add(new ResourceComboBoxItem(null));

                if (SelectedResourceTypeFilter == null || !SelectedResourceTypeFilter.ResourceType.HasValue)
                {
                    foreach (var list in _resourceTypesDict.Values)
                    {
                        resultList.AddRange(list);
                    }
                }
                else
                {
                    // The indexer needs the filter's type to be a key. Filters and dictionary keys
                    // are built from the same resource types in UpdateConditionResources.
                    resultList.AddRange(_resourceTypesDict[SelectedResourceTypeFilter.ResourceType.Value]);
                }
                return resultList;
            }
        }

        /// <summary>
        /// True only for row 0, which has no logic connection to a previous row.
        /// </summary>
        public bool FirstItem
        {
            get { return _index == 0; }
        }

        public bool NotFirstItem
        {
            get { return _index != 0; }
        }

        /// <summary>
        /// Also notifies the two combined flags, since they are computed from this value and
        /// FirstItem.
        /// </summary>
        public bool IsParentSelected
        {
            get { return _isParentSelected; }
            set
            {
                if (SetProperty(ref _isParentSelected, value))
                {
                    RaisePropertyChanged(nameof(IsParentSelectedAndFirstItem));
                    RaisePropertyChanged(nameof(IsParentNotSelectedAndFirstItem));
                }
            }
        }

        public bool IsParentSelectedAndFirstItem
        {
            get { return FirstItem && IsParentSelected; }
        }

        public bool IsParentNotSelectedAndFirstItem
        {
            get { return FirstItem && !IsParentSelected; }
        }

        public ObservableCollection<LogicComparatorComboBoxItem> Comparators { get; set; }

        /// <summary>
        /// Setting a different item rewrites the condition slot; the argument type, default value,
        /// comparator list and validation all follow from it.
        /// </summary>
        public ResourceComboBoxItem SelectedConditionResource
        {
            get { return _selectedResource; }
            set
            {
                if (SetProperty(ref _selectedResource, value))
                {
                    RaisePropertyChanged(nameof(SelectedConditionResourceIsNumber));
                    RaisePropertyChanged(nameof(SelectedConditionResourceIsBoolean));
                    // Must run before UpdateComparators, because the comparators are looked up
                    // from the argument type this writes into the slot.
                    UpdateArgumentType();
                    UpdateComparators();
                    // Re-runs the Value setter on the default that UpdateArgumentType just wrote.
                    // The value is then parsed, and its errors recorded, under the rules of the
                    // new type.
                    Value = Value;
                    RaisePropertyChanged(nameof(Value));
                    // Resets the resource's error list and checks again whether a comparator is
                    // missing for the new resource.
                    ValidateResource(nameof(SelectedConditionResource));
                }
            }
        }

        /// <summary>
        /// A new comparator is written to the slot first. The resource list is then reloaded with
        /// the resources the table returns for that comparator.
        /// </summary>
        public LogicComparatorComboBoxItem SelectedComparator
        {
            get { return _selectedLogicComparatorComboBoxItem; }
            set
            {
                if (SetProperty(ref _selectedLogicComparatorComboBoxItem, value))
                {
                    UpdateConditionModelComparator();
                    UpdateConditionResources();
                }
            }
        }

        public CommandTypeComboBoxItem SelectedLogicConnection
        {
            get { return _selectedLogicConnection; }
            set
            {
                // A null selection is ignored, so clearing the combo box keeps the previous
                // connection in the model.
                if (SetProperty(ref _selectedLogicConnection, value) && SelectedLogicConnection != null)
                {
                    UpdateConditionModelConnection();
                }
            }
        }

        /// <summary>
        /// Reads the current slot's text directly. The slot for rows 0 to 2 must be non-null, which
        /// InitModel ensures at construction.
        /// </summary>
        public string Value
        {
            get
            {
                if (_index == 0) return _model.FirstCondition.Value;
                if (_index == 1) return _model.SecondCondition.Value;
                if (_index == 2) return _model.ThirdCondition.Value;
                return "";
            }
            set
            {

                // Number resources are parsed; all other resources, including boolean ones and the
                // empty choice, are stored as typed.
                if (SelectedConditionResourceIsNumber)
                {

                    // Spaces are removed first, so "1 200" is handled as "1200".
                    value = value.Replace(" ", "");
                    if (_index == 0)
                    {
                        // An argument type with Id 6 is parsed as float and one with Id 5 as
                        // short. With any other Id the slot is left unchanged and no change is
                        // raised.
                        if (_model.FirstCondition.ArgumentType.Id == 6)
                        {
                            float newValue;

                            if (ValidateDoubleValue(value, out newValue))
                            {
                                // Accepted text that is empty, a lone minus, or contains a decimal
                                // point is stored as typed, so the user can keep typing: "12."
                                // parses as 12.0 yet stays "12.". Other text is stored in its
                                // parsed form, so "1e3", which NumberStyles.Float accepts, becomes
                                // "1000".
                                if (String.IsNullOrEmpty(value) || value == "-" || value.Contains("."))
                                {
                                    _model.FirstCondition.Value = value;
                                }
                                else
                                {
                                    _model.FirstCondition.Value = newValue.ToString();
                                }
                                RaisePropertyChanged(nameof(Value));
                            }
                            else
                            {
                                // On rejected input, the old text is parsed again and written back
                                // using the fixed culture. For example, typing "12.5x" over "12.5"
                                // restores "12.5". Parsing again also resets the error list kept
                                // under Value.
                                ValidateDoubleValue(_model.FirstCondition.Value.ToString(), out newValue);
                                _model.FirstCondition.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                                RaisePropertyChanged(nameof(Value));
                            }
                        }
                        if (_model.FirstCondition.ArgumentType.Id == 5)
                        {
                            short newValue = 0;

                            // Short values: "007" is stored as "7", while "40000" fails
                            // short.TryParse as out of range and the old value is restored.
                            if (ValidateShortValue(value, out newValue))
                            {
                                // Empty text and a lone minus pass validation with an error
                                // recorded, and they are kept as typed.
                                if (String.IsNullOrEmpty(value) || value == "-")
                                {
                                    _model.FirstCondition.Value = value;
                                }
                                else
                                {
                                    _model.FirstCondition.Value = newValue.ToString();
                                }
                                RaisePropertyChanged(nameof(Value));
                            }
                            else
                            {
                                ValidateShortValue(_model.FirstCondition.Value.ToString(), out newValue);
                                _model.FirstCondition.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                                RaisePropertyChanged(nameof(Value));
                            }
                        }
                    }
                    else if (_index == 1)
                    {
                        // Same float and short handling as row 0, applied to SecondCondition.
                        if (_model.SecondCondition.ArgumentType.Id == 6)
                        {
                            float newValue;

                            if (ValidateDoubleValue(value, out newValue))
                            {
                                if (String.IsNullOrEmpty(value) || value == "-" || value.Contains("."))
                                {
                                    _model.SecondCondition.Value = value;
                                }
                                else
                                {
                                    _model.SecondCondition.Value = newValue.ToString();
                                }
                                RaisePropertyChanged(nameof(Value));
                            }
                            else
                            {
                                ValidateDoubleValue(_model.SecondCondition.Value.ToString(), out newValue);
                                _model.SecondCondition.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                                RaisePropertyChanged(nameof(Value));
                            }
                        }
                        if (_model.SecondCondition.ArgumentType.Id == 5)
                        {
                            short newValue = 0;

                            if (ValidateShortValue(value, out newValue))
                            {
                                if (String.IsNullOrEmpty(value) || value == "-")
                                {
                                    _model.SecondCondition.Value = value;
                                }
                                else
                                {
                                    _model.SecondCondition.Value = newValue.ToString();
                                }
                                RaisePropertyChanged(nameof(Value));
                            }
                            else
                            {
                                ValidateShortValue(_model.SecondCondition.Value.ToString(), out newValue);
                                _model.SecondCondition.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                                RaisePropertyChanged(nameof(Value));
                            }
                        }
                    }
                    else if (_index == 2)
                    {
                        // Same float and short handling as row 0, applied to ThirdCondition.
                        if (_model.ThirdCondition.ArgumentType.Id == 6)
                        {
                            float newValue = 0;

                            if (ValidateDoubleValue(value, out newValue))
                            {
                                if (String.IsNullOrEmpty(value) || value == "-" || value.Contains("."))
                                {
                                    _model.ThirdCondition.Value = value;
                                }
                                else
                                {
                                    _model.ThirdCondition.Value = newValue.ToString();
                                }
                                RaisePropertyChanged(nameof(Value));
                            }
                            else
                            {
                                ValidateDoubleValue(_model.ThirdCondition.Value.ToString(), out newValue);
                                _model.ThirdCondition.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                                RaisePropertyChanged(nameof(Value));
                            }
                        }
                        if (_model.ThirdCondition.ArgumentType.Id == 5)
                        {
                            short newValue = 0;

                            if (ValidateShortValue(value, out newValue))
                            {
                                if (String.IsNullOrEmpty(value) || value == "-")
                                {
                                    _model.ThirdCondition.Value = value;
                                }
                                else
                                {
                                    _model.ThirdCondition.Value = newValue.ToString();
                                }
                                RaisePropertyChanged(nameof(Value));
                            }
                            else
                            {
                                ValidateShortValue(_model.ThirdCondition.Value.ToString(), out newValue);
                                _model.ThirdCondition.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                                RaisePropertyChanged(nameof(Value));
                            }
                        }
                    }
                }
                else
                {
                    // The text is written unchanged and Value is always notified.
                    if (_index == 0) _model.FirstCondition.Value = value;
                    else if (_index == 1) _model.SecondCondition.Value = value;
                    else if (_index == 2) _model.ThirdCondition.Value = value;
                    RaisePropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// Integer and Real resources count as numbers. A null selection, or the empty choice with
        /// its null Model, is neither a number nor a boolean.
        /// </summary>
        public bool SelectedConditionResourceIsNumber
        {
            get
            {
                if (SelectedConditionResource == null) return false;
                if (SelectedConditionResource.Model?.ArgumentTypes == ArgumentTypes.Integer ||
                    SelectedConditionResource.Model?.ArgumentTypes == ArgumentTypes.Real) return true;
                return false;
            }
        }

        /// <summary>
        /// Flag, Input and Output resources count as boolean, and UpdateArgumentType gives them
        /// "true" as their default value.
        /// </summary>
        public bool SelectedConditionResourceIsBoolean
        {
            get
            {
                if (SelectedConditionResource == null) return false;
                if (SelectedConditionResource.Model?.ArgumentTypes == ArgumentTypes.Flag ||
                    SelectedConditionResource.Model?.ArgumentTypes == ArgumentTypes.Input ||
                    SelectedConditionResource.Model?.ArgumentTypes == ArgumentTypes.Output) return true;
                return false;
            }
        }

        /// <summary>
        /// Order matters. InitModel creates the slot before anything reads it. Resources and
        /// comparators are first loaded from all compare entries, and then the stored resource and
        /// comparator are selected. Selecting the comparator reloads the resources filtered by it.
        /// </summary>
        public ConditionListItemViewModel(SequenceLineViewModel parentViewModel, SequenceLine model, int index)
        {
            _model = model;
            _index = index;

            _resourceTypesDict = new Dictionary<ArgumentTypes, ObservableCollection<ResourceComboBoxItem>>();
            ResourceTypeFilters = new ObservableCollection<ResourceTypeFilterComboBoxItem>();
            Comparators = new ObservableCollection<LogicComparatorComboBoxItem>();

            InitModel();
            UpdateConditionResources();
            UpdateComparators();

            // Only rows 1 and 2 restore a logic connection, from Logic1 and Logic2 respectively.
            if (_index == 0)
            {
                InitConditionResource(_model.FirstCondition);
                InitConditionComperator(_model.FirstCondition);
            }
            else if (_index == 1)
            {
                InitConditionResource(_model.SecondCondition);
                InitConditionComperator(_model.SecondCondition);
                InitLogicConnection(parentViewModel, _model.Logic1);

            }
            else if (_index == 2)
            {
                InitConditionResource(_model.ThirdCondition);
                InitConditionComperator(_model.ThirdCondition);
                InitLogicConnection(parentViewModel, _model.Logic2);
            }
        }

        /// <summary>
        /// _index is updated before MoveModel, so the connection write inside it targets the
        /// connection of the new position. Property changes are raised only when the index actually
        /// changes.
        /// </summary>
        public void UpdateIndex(int index)
        {
            var oldIndex = _index;
            _index = index;
            if (index != oldIndex)
            {
                MoveModel(oldIndex, index);
                RaisePropertyChanged(nameof(FirstItem));
                RaisePropertyChanged(nameof(NotFirstItem));
                RaisePropertyChanged(nameof(IsParentSelectedAndFirstItem));
                RaisePropertyChanged(nameof(IsParentNotSelectedAndFirstItem));
            }
        }

        /// <summary>
        /// Clears only this row's slot and its connection. The other rows keep their own slots and
        /// indexes.
        /// </summary>
        public void DestroyModel()
        {
            // An index outside 0 to 2, or a slot that is already empty, leaves the model
            // unchanged.
            if (_index == 0 && _model.FirstCondition != null)
            {
                _model.FirstCondition = null;
            }
            else if (_index == 1 && _model.SecondCondition != null)
            {
                _model.SecondCondition = null;
                _model.Logic1 = null;
            }
            else if (_index == 2 && _model.ThirdCondition != null)
            {
                _model.ThirdCondition = null;
                _model.Logic2 = null;
            }
        }
        /// <summary>
        /// Creates a slot with value "0" only when it is missing, so a loaded line keeps its stored
        /// condition.
        /// </summary>
        private void InitModel()
        {
            if (_index == 0 && _model.FirstCondition == null)
            {
                _model.FirstCondition = new SequenceParameter("0");
            }
            else if (_index == 1 && _model.SecondCondition == null)
            {
                _model.SecondCondition = new SequenceParameter("0");
            }
            else if (_index == 2 && _model.ThirdCondition == null)
            {
                _model.ThirdCondition = new SequenceParameter("0");
            }
        }
        /// <summary>
        /// Sets the field instead of using the property setter, so UpdateArgumentType does not
        /// reset the slot's stored argument type and value. Items match on the Id and Index of the
        /// argument type. When the slot has no argument type, the empty-choice item matches,
        /// because both sides compare null to null. The last match wins.
        /// </summary>
        private void InitConditionResource(SequenceParameter condition)
        {
            foreach (var comboBoxItem in ConditionResources)
            {
                if ((comboBoxItem.Model?.Id == condition.ArgumentType?.Id) &&
                    (comboBoxItem.Model?.Index == condition.ArgumentType?.Index))
                {
                    _selectedResource = comboBoxItem;
                }
            }
        }

        /// <summary>
        /// Goes through the SelectedComparator setter, so the stored command type is written back
        /// and the resources are reloaded for it. Items match by command name.
        /// </summary>
        private void InitConditionComperator(SequenceParameter condition)
        {
            foreach (var comboBoxItem in Comparators)
            {
                if (comboBoxItem.Model?.Name == condition.CommandType?.Name)
                {
                    SelectedComparator = comboBoxItem;
                }
            }
        }

        /// <summary>
        /// Matches the stored connection by name and assigns it through the setter, which writes
        /// the item's model back to Logic1 or Logic2.
        /// </summary>
        private void InitLogicConnection(SequenceLineViewModel parentViewModel, CommandType logicConnection)
        {
            foreach (var comboBoxItem in parentViewModel.LogicConnectionTypes)
            {
                if (comboBoxItem.Model?.Name == logicConnection?.Name)
                {
                    SelectedLogicConnection = comboBoxItem;
                }
            }
        }

        /// <summary>
        /// Whatever is in the target slot is overwritten. When rows shift, the slots must therefore
        /// be moved in order. For example, after row 0 is destroyed, row 1 moves 1 to 0 first and
        /// then row 2 moves 2 to 1. The reverse order would overwrite the second condition before
        /// it moves. The row's connection moves with it; row 0 has none.
        /// </summary>
        private void MoveModel(int oldIndex, int newIndex)
        {
            SequenceParameter oldCondition = null;
            if (oldIndex == 0)
            {
                oldCondition = _model.FirstCondition;
                _model.FirstCondition = null;
            }
            else if (oldIndex == 1)
            {
                oldCondition = _model.SecondCondition;
                _model.SecondCondition = null;
            }
            else if (oldIndex == 2)
            {
                oldCondition = _model.ThirdCondition;
                _model.ThirdCondition = null;
            }

            if (newIndex == 0)
            {
                _model.FirstCondition = oldCondition;
            }
            else if (newIndex == 1)
            {
                _model.SecondCondition = oldCondition;
            }
            else if (newIndex == 2)
            {
                _model.ThirdCondition = oldCondition;
            }

            // The connection at the old position is cleared, and the current selection, if any, is
            // written at the new position. A move to row 0 writes nothing, because
            // UpdateConditionModelConnection handles only rows 1 and 2.
            if (oldIndex == 1)
            {
                _model.Logic1 = null;
            }
            else if (oldIndex == 2)
            {
                _model.Logic2 = null;
            }
            if (SelectedLogicConnection != null)
            {
                UpdateConditionModelConnection();
            }
        }

        /// <summary>
        /// Writes the selected item's argument type into the slot, null for the empty choice. It
        /// then replaces the value with a default, "true" for boolean resources and "0" otherwise,
        /// discarding the previous input.
        /// </summary>
        private void UpdateArgumentType()
        {
            if (_selectedResource != null)
            {
                IArgumentType argumentType = null;
                if (_selectedResource != null)
                {
                    argumentType = _selectedResource.Model;
                }

                if (_index == 0)
                {
                    _model.FirstCondition.ArgumentType = argumentType;
                    _model.FirstCondition.Value = SelectedConditionResourceIsBoolean ? "true" : "0";
                }
                else if (_index == 1)
                {
                    _model.SecondCondition.ArgumentType = argumentType;
                    _model.SecondCondition.Value = SelectedConditionResourceIsBoolean ? "true" : "0";
                }
                else if (_index == 2)
                {
                    _model.ThirdCondition.ArgumentType = argumentType;
                    _model.ThirdCondition.Value = SelectedConditionResourceIsBoolean ? "true" : "0";
                }
            }
        }

        /// <summary>
        /// Rebuilds the comparator list for the slot's argument type. With the empty choice
        /// selected the argument type is null, so nothing is fetched and the list stays empty. With
        /// no selection at all, every compare command is listed.
        /// </summary>
        private void UpdateComparators()
        {
            // Kept so the same command model can be selected again after the rebuild; matching is
            // by reference.
            var oldComparator = SelectedComparator?.Model;
            Comparators.Clear();

            if (_selectedResource != null)
            {
                List<CommandType> comparators = null;
                if (_index == 0)
                {
                    if (_model.FirstCondition.ArgumentType != null)
                    {
                        comparators = _model.Table.GetCommands(InstructionTypes.Compare,
                            _model.FirstCondition.ArgumentType);
                    }
                }
                else if (_index == 1)
                {
                    if (_model.SecondCondition.ArgumentType != null)
                    {
                        comparators = _model.Table.GetCommands(InstructionTypes.Compare,
                            _model.SecondCondition.ArgumentType);
                    }
                }
                else if (_index == 2)
                {
                    if (_model.ThirdCondition.ArgumentType != null)
                    {
                        comparators = _model.Table.GetCommands(InstructionTypes.Compare,
                            _model.ThirdCondition.ArgumentType);
                    }
                }

                if (comparators != null)
                {
                    foreach (var comparator in comparators)
                    {
                        var item = new LogicComparatorComboBoxItem(comparator);
                        Comparators.Add(item);
                    }
                }
            }
            else
            {
                foreach (var comparator in _model.Table.GetCommands(InstructionTypes.Compare))
                {
                    Comparators.Add(new LogicComparatorComboBoxItem(comparator));
                }
            }

            // Set on the field, not the property, so the rebuild does not reload resources when
            // the old comparator is still offered.
            _selectedLogicComparatorComboBoxItem = null;
            foreach (var item in Comparators)
            {
                if (item.Model == oldComparator)
                {
                    _selectedLogicComparatorComboBoxItem = item;
                    UpdateConditionModelComparator();
                    RaisePropertyChanged(nameof(SelectedComparator));
                }
            }
            // When the old comparator is no longer offered, the slot's command type is cleared and
            // the resources are reloaded without comparator filtering.
            if (oldComparator != null && _selectedLogicComparatorComboBoxItem == null)
            {
                UpdateConditionModelComparator();
                UpdateConditionResources();
                RaisePropertyChanged(nameof(SelectedComparator));
            }
        }

        /// <summary>
        /// Copies the selected comparator's model, or null when nothing is selected, into the slot
        /// for the current row.
        /// </summary>
        private void UpdateConditionModelComparator()
        {
            if (_index == 0)
            {
                _model.FirstCondition.CommandType = SelectedComparator?.Model;
            }
            else if (_index == 1)
            {
                _model.SecondCondition.CommandType = SelectedComparator?.Model;
            }
            else if (_index == 2)
            {
                _model.ThirdCondition.CommandType = SelectedComparator?.Model;
            }
        }

        /// <summary>
        /// Needs a non-null SelectedLogicConnection, which its callers check. Row 0 writes nothing.
        /// </summary>
        private void UpdateConditionModelConnection()
        {
            if (_index == 1)
            {
                _model.Logic1 = SelectedLogicConnection.Model;
            }
            else if (_index == 2)
            {
                _model.Logic2 = SelectedLogicConnection.Model;
            }
        }

        /// <summary>
        /// Reloads the filters and the per-type resource lists, limited to the selected
        /// comparator's resources or else to all compare resources. It then restores the previous
        /// resource and filter where possible and validates again.
        /// </summary>
        private void UpdateConditionResources()
        {
            var currentFilter = SelectedResourceTypeFilter;

            ResourceTypeFilters.Clear();
            ResourceTypeFilters.Add(new ResourceTypeFilterComboBoxItem("All", null));

            // Cleared on the field so that assigning the restored filter below counts as a change
            // and raises ConditionResources through the setter.
            _selectedResourceTypeFilter = null;

            // Earlier subscriptions are removed before new ones are added. If the table returns
            // the same ResourceType objects, skipping this would add another handler on each
            // rebuild, and each added argument would be inserted once per earlier rebuild.
            if (_resourceTypes != null)
            {
                foreach (var resourceType in _resourceTypes)
                {
                    resourceType.ResourceTypeChange -= OnResourceTypeChange;
                }
            }

            // Read before the lists are cleared; it is matched back afterwards by reference to the
            // argument model.
            var oldResource = SelectedConditionResource?.Model;

            _resourceTypesDict.Clear();
            if (_selectedLogicComparatorComboBoxItem != null)
            {
                _resourceTypes = _model.Table.GetResources(_selectedLogicComparatorComboBoxItem.Model);

                foreach (var resourceType in _resourceTypes)
                {
                    ResourceTypeFilters.Add(new ResourceTypeFilterComboBoxItem(resourceType.Types.ToString(), resourceType.Types));
                    // Dictionary.Add throws on a duplicate key, so each resource type returned by
                    // the table must have a distinct Types value.
                    _resourceTypesDict.Add(resourceType.Types, new ObservableCollection<ResourceComboBoxItem>());
                    resourceType.ResourceTypeChange += OnResourceTypeChange;

                    foreach (var argument in resourceType.ArgumentList)
                    {
                        InsertResourceViewModel(_resourceTypesDict[resourceType.Types], argument);
                    }
                }
            }
            else
            {
                _resourceTypes = _model.Table.GetResources(InstructionTypes.Compare);

                foreach (var resourceType in _resourceTypes)
                {
                    ResourceTypeFilters.Add(new ResourceTypeFilterComboBoxItem(resourceType.Types.ToString(), resourceType.Types));
                    _resourceTypesDict.Add(resourceType.Types, new ObservableCollection<ResourceComboBoxItem>());
                    resourceType.ResourceTypeChange += OnResourceTypeChange;
                    foreach (var argument in resourceType.ArgumentList)
                    {
                        InsertResourceViewModel(_resourceTypesDict[resourceType.Types], argument);
                    }
                }
            }

            // set previous item
            foreach (var item in ConditionResources)
            {
                // A null old model, meaning nothing or the empty choice was selected, matches the
                // new empty-choice item, so after a rebuild the selection becomes that item rather
                // than null. Setting the field skips the setter and keeps the slot's argument type
                // and value.
                if (item.Model == oldResource)
                {
                    _selectedResource = item;
                    RaisePropertyChanged(nameof(SelectedConditionResource));
                }
            }

            // Raised on every rebuild, because the list is recomputed from the rebuilt dictionary.
            RaisePropertyChanged(nameof(ConditionResources));

            // reset last filter
            if (currentFilter != null)
            {
                foreach (var filter in ResourceTypeFilters)
                {
                    // Filters match by type, and the "All" filter has a null type. If the previous
                    // type is no longer offered, the first filter, "All", is chosen.
                    if (filter.ResourceType == currentFilter.ResourceType)
                    {
                        SelectedResourceTypeFilter = filter;
                    }
                }
                if (SelectedResourceTypeFilter == null)
                {
                    SelectedResourceTypeFilter = ResourceTypeFilters.FirstOrDefault();
                }
            }
            else
            {
                SelectedResourceTypeFilter = ResourceTypeFilters.FirstOrDefault();
            }

            // Both checks run after the rebuild, because a changed comparator or resource can add
            // or clear the missing-comparator error.
            ValidateLogicComparator(nameof(SelectedComparator));
            ValidateResource(nameof(SelectedConditionResource));
        }

        /// <summary>
        /// Keeps the cached lists in step with changes to a subscribed resource type, and ignores
        /// types not in the dictionary. The sender is cast with as, so it must be a ResourceType.
        /// </summary>
        private void OnResourceTypeChange(object sender, Entities.Events.ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            var resourceType = sender as ResourceType;
            if (_resourceTypesDict.ContainsKey(resourceType.Types))
            {
                if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
                {
                    InsertResourceViewModel(_resourceTypesDict[resourceType.Types],
                        resourceTypeChangeEventArgs.ArgumentType);

                    RaisePropertyChanged(nameof(ConditionResources));
                    ValidateResource(nameof(SelectedConditionResource));
                }
                else if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
                {
                    // RemoveResourceViewModel raises ConditionResources itself, and only when the
                    // argument was found.
                    RemoveResourceViewModel(_resourceTypesDict[resourceType.Types],
                        resourceTypeChangeEventArgs.ArgumentType);
                    ValidateResource(nameof(SelectedConditionResource));
                }
                else if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Update)
                {
                    UpdateResourceViewModel(_resourceTypesDict[resourceType.Types],
                        resourceTypeChangeEventArgs.ArgumentType);
                }
            }
        }

        /// <summary>
        /// Appends at the end, so new arguments appear last within their type.
        /// </summary>
        private void InsertResourceViewModel(ObservableCollection<ResourceComboBoxItem> resourceList,
            IArgumentType argument)
        {
            resourceList.Add(new ResourceComboBoxItem(argument));
        }

        private void RemoveResourceViewModel(ObservableCollection<ResourceComboBoxItem> resourceList,
            IArgumentType argument)
        {
            foreach (var item in resourceList)
            {
                if (item.Model == argument)
                {
                    // Returns right after removing, because continuing a foreach over a collection
                    // that has just changed would throw. Only the first item with the same model
                    // reference is removed.
                    resourceList.Remove(item);
                    RaisePropertyChanged(nameof(ConditionResources));
                    return;
                }
            }
        }

        /// <summary>
        /// Updates in place the first item whose model is the changed argument; arguments it does
        /// not find are ignored.
        /// </summary>
        private void UpdateResourceViewModel(ObservableCollection<ResourceComboBoxItem> resourceList,
            IArgumentType argument)
        {
            foreach (var item in resourceList)
            {
                if (item.Model == argument)
                {
                    item.Update();
                    return;
                }
            }
        }

        #region DataErrorInfo Implementations

        /// <summary>
        /// Error lists keyed by property name: SelectedConditionResource, SelectedComparator and
        /// Value. The number validators take the calling member's name, which is Value when they
        /// are called from its setter.
        /// </summary>
        Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsItem;
            // For a name with no entry, TryGetValue leaves the list null, so null is returned.
            _errors.TryGetValue(propertyName, out errorsItem);
            return errorsItem;
        }

        /// <summary>
        /// Shows a single message, checking resource errors first, then comparator errors, then
        /// value errors. It is empty when there are none.
        /// </summary>
        public string DisplayError
        {
            get
            {
                if (_errors.ContainsKey(nameof(SelectedConditionResource)) &&
                    _errors[nameof(SelectedConditionResource)].Count > 0)
                {
                    return _errors[nameof(SelectedConditionResource)].FirstOrDefault();
                }
                if (_errors.ContainsKey(nameof(SelectedComparator)) &&
                    _errors[nameof(SelectedComparator)].Count > 0)
                {
                    return _errors[nameof(SelectedComparator)].FirstOrDefault();
                }

                if (_errors.ContainsKey(nameof(Value)) &&
                    _errors[nameof(Value)].Count > 0)
                {
                    return _errors[nameof(Value)].FirstOrDefault();
                }

                return "";
            }
        }
        /// <summary>
        /// True when any list holds at least one message; empty lists left by earlier checks do not
        /// count.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return (_errors.Values.FirstOrDefault(l => l.Count > 0) != null);
            }
        }

        /// <summary>
        /// Resets the resource key's list without adding messages. The actual check is the
        /// missing-comparator test, which is stored under the comparator key.
        /// </summary>
        private void ValidateResource([CallerMemberName] string propertyName = "")
        {
            List<string> errorsItem;
            if (!_errors.TryGetValue(propertyName, out errorsItem))
            {
                errorsItem = new List<string>();
            }
            else
            {
                errorsItem.Clear();
            }

            ValidateLogicComparator(nameof(SelectedComparator));

            _errors[propertyName] = errorsItem;
            RaiseErrorsChanged(propertyName);
        }
        /// <summary>
        /// Reports a missing comparator only when a real resource, one with a non-null model, is
        /// chosen. The row number is one-based: row index 1 gives "condition row 2".
        /// </summary>
        private void ValidateLogicComparator([CallerMemberName] string propertyName = "")
        {
            List<string> errorsItem;
            if (!_errors.TryGetValue(propertyName, out errorsItem))
            {
                errorsItem = new List<string>();
            }
            else
            {
                errorsItem.Clear();
            }

            if (_selectedResource != null && _selectedResource.Model != null)
            {
                if (_selectedLogicComparatorComboBoxItem == null || _selectedLogicComparatorComboBoxItem.Model == null)
                {
                    errorsItem.Add(string.Format("No comparator selected for the condition row {0}.",(_index + 1)));
                }
            }

            _errors[propertyName] = errorsItem;
            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Returns true when the caller may keep the text and false when it must restore the old
        /// value. Empty text and a lone minus return true with 0 and a recorded message, so partial
        /// input stays visible while an error is shown.
        /// </summary>
        private bool ValidateDoubleValue(string newValueString, out float newValue, [CallerMemberName] string callerMemberName = "")
        {
            List<string> errorsItem;
            if (!_errors.TryGetValue(callerMemberName, out errorsItem))
            {
                errorsItem = new List<string>();
                _errors[callerMemberName] = errorsItem;
            }
            else
            {
                errorsItem.Clear();
            }

            if (newValueString == "") 
            {
                errorsItem.Add(string.Format("The value input should not be empty for the condition row {0}.",(_index + 1)));
                RaiseErrorsChanged(callerMemberName);
                newValue = 0;
                return true;
            }

            // More than one decimal point, as in "1.2.3", is rejected before parsing.
            var twoCharsInString = newValueString.Split('.');
            if (twoCharsInString.Length > 2)
            {
                    newValueString = twoCharsInString[0] + '.' + twoCharsInString[1];
                    newValue = 0;
                    return false;
            }

            bool isSuccessful;
            // A trailing point is completed with a zero for parsing, so "5." parses as 5.0 while
            // the caller keeps "5.".
            if (newValueString.EndsWith("."))
            {
                // Parsing uses a fixed culture rather than the current one. NumberStyles.Float
                // also accepts a leading sign and an exponent such as "2e-1".
                isSuccessful = float.TryParse(newValueString + "0", NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            else
            {
                isSuccessful = float.TryParse(newValueString, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }

            // On any other parse failure the error list stays cleared, and false tells the caller
            // to restore the previous value.
            if (!isSuccessful)
            {
                //Entering a minus sign
                if (newValueString == "-")
                {
                    errorsItem.Add("Empty Input.");
                    newValue = 0;
                    RaiseErrorsChanged(callerMemberName);
                    return true;
                }
                Console.WriteLine("parse error");

                return false;
            }

            // A successful parse adds no message, so this path returns true with an empty list.
            _errors[callerMemberName] = errorsItem;
            if (errorsItem.Count > 0) {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }

            RaiseErrorsChanged(callerMemberName);
            return true;
        }
        /// <summary>
        /// Same contract as ValidateDoubleValue, for short values. Empty text and a lone minus are
        /// kept with a message; any other failure, including values outside -32768 to 32767,
        /// returns false.
        /// </summary>
        private bool ValidateShortValue(string newValueString, out short newValue, [CallerMemberName] string callerMemberName = "")
        {
            List<string> errorsItem;
            if (!_errors.TryGetValue(callerMemberName, out errorsItem))
            {
                errorsItem = new List<string>();
                _errors[callerMemberName] = errorsItem;
            }
            else
            {
                errorsItem.Clear();
            }

            if (string.IsNullOrEmpty(newValueString))
            {
                errorsItem.Add("Empty Input.");
                newValue = 0;
                RaiseErrorsChanged(callerMemberName);
                return true;
            }

            // short.TryParse uses the current culture and integer styles, so text with a decimal
            // point is rejected.
            if (!short.TryParse(newValueString, out newValue))
            {
                //Entering a minus sign
                if (newValueString == "-")
                {
                    errorsItem.Add("Empty Input.");
                    newValue = 0;
                    RaiseErrorsChanged(callerMemberName);
                    return true;
                }
                Console.WriteLine("parse error");

                return false;
            }

            _errors[callerMemberName] = errorsItem;
            if (errorsItem.Count > 0) {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }

            RaiseErrorsChanged(callerMemberName);
            return true;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Public, so other code can raise the event as well. It is raised even when a list was
        /// only cleared, which lets bindings remove old messages.
        /// </summary>
        public void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        #endregion // DataErrorInfo Implementations
    }
}
