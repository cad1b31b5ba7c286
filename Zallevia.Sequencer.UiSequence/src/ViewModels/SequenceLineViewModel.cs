/*
 * Binds one SequenceLine model to a view: text boxes and combo boxes become writes on the model,
 * and validation messages are reported through INotifyDataErrorInfo. The constructor builds up to
 * three condition view models and fills the operation and after-operation command lists from the
 * model's table. It then reselects whatever the model already holds. Each command selection
 * rebuilds its grouped resource lists and subscribes to those resource types' change events, so
 * later additions, deletions and renames reach the lists. Validators write into the shared _errors
 * dictionary keyed by property name and report through RaiseErrorsChanged, which mirrors HasErrors
 * into the model and refreshes DisplayError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiSequence.ViewModels
{
    /// <summary>
    /// Conditions always holds one to three items. The constructor adds the first,
    /// AddConditionCommand is disabled at three and DeleteConditionCommand at one, which is why
    /// IsSelected and the delete command can read Conditions[0] without a check.
    /// </summary>
    public class SequenceLineViewModel : BindableBase, INotifyDataErrorInfo
    {

        /// <summary>
        /// Only its Index is read, to keep the sequence's own program index out of the operation
        /// resources.
        /// </summary>
        private Sequence _parentSequence;
        /// <summary>
        /// The line being edited; every setter writes straight into it, and RaiseErrorsChanged
        /// copies HasErrors into its HasErrorHint.
        /// </summary>
        private SequenceLine _model;
        private int _displayIndex;
        private CommandTypeComboBoxItem _selectedOperationType;
        private CommandTypeComboBoxItem _selectedAfterOperationType;

        /// <summary>
        /// Maps each argument type offered by the selected after-operation command to its combo
        /// items. UpdateAfterOperationResources rebuilds it and the resource-change handler patches
        /// it in place. Its keys also decide which change events are ignored.
        /// </summary>
        private Dictionary<ArgumentTypes, ObservableCollection<ResourceComboBoxItem>> _resourceArgumentTypesAfterOperation;
        /// <summary>
        /// Same grouping for the operation command, filled by UpdateOperationResources with the
        /// Program and Label exclusions applied.
        /// </summary>
        private Dictionary<ArgumentTypes, ObservableCollection<ResourceComboBoxItem>> _resourceArgumentTypesOperation;

        private ResourceComboBoxItem _selectedOperationResourceType;
        private ResourceComboBoxItem _selectedAfterOperationResourceType;
        private ConditionListItemViewModel _selectedCondition;
        /// <summary>
        /// The resource types subscribed to for the current operation command. They are kept so the
        /// next rebuild can unsubscribe them before subscribing the new ones; otherwise the old
        /// types would keep calling into this line.
        /// </summary>
        private List<ResourceType> _resourceTypesOperation;
        /// <summary>
        /// After-operation counterpart of _resourceTypesOperation, used the same way by
        /// UpdateAfterOperationResources.
        /// </summary>
        private List<ResourceType> _resourceTypesAfterOperation;
        private bool _isSelected;
        private double _tmpAfterOperationValue;
        private ResourceTypeFilterComboBoxItem _selectedResourceTypeFilterOperation;
        private ResourceTypeFilterComboBoxItem _selectedResourceTypeFilterAfterOperation;

        /// <summary>
        /// The four text fields hold the raw text last typed, so the view can show partial input
        /// such as "-" while the model keeps a short. The constructor seeds them from the model.
        /// </summary>
        private string _rowString;
        private string _rowNoString;
        private string _columnString;
        private string _columnNoString;

        /// <summary>
        /// Text-bound row value backed by the model's short _row. Invalid text re-validates the
        /// stored value and then reverts the text. Example: with _row 12, "40000" is outside short
        /// range, so the box falls back to "12". An empty box or "-" is accepted as 0, with an
        /// "Empty Input." message kept under Row.
        /// </summary>
        public string Row
        {
            get => _rowString; set
            {
                // Stored before validating so that an accepted empty or "-" entry stays on screen
                // while the model receives 0.
                _rowString = value;
                if (ValidateShortValue(value, out short newValue))
                {
                    if (_model._row == newValue)
                    {
                        // Returning here skips RaiseLineChange and the notification, so retyping
                        // the same number, or "007" against 7, does not mark the line as changed.
                        return;
                    }
                    _model._row = newValue;
                    _model.RaiseLineChange();
                    OnPropertyChanged(() => Row);
                }
                else
                {
                    // Called inside this setter, so CallerMemberName files it under Row. The
                    // stored short always parses, which clears and republishes Row's errors; a
                    // failed parse does not raise ErrorsChanged by itself.
                    ValidateShortValue(_model._row.ToString(), out _);
                    _rowString = _model._row.ToString();
                    OnPropertyChanged(() => Row);
                }
            }
        }

        /// <summary>
        /// Same flow as Row, writing _rowNo. Its errors are filed under RowNo because the validator
        /// takes the calling property's name.
        /// </summary>
        public string RowNo
        {
            get => _rowNoString; set
            {
                _rowNoString = value;
                if (ValidateShortValue(value, out short newValue))
                {
                    if (_model._rowNo == newValue)
                    {
                        return;
                    }
                    _model._rowNo = newValue;
                    _model.RaiseLineChange();
                    OnPropertyChanged(() => RowNo);
                }
                else
                {
                    ValidateShortValue(_model._rowNo.ToString(), out _);
                    _rowNoString = _model._rowNo.ToString();
                    OnPropertyChanged(() => RowNo);
                }
            }
        }

        /// <summary>
        /// Same flow as Row for _column, with errors filed under Column.
        /// </summary>
        public string Column
        {
            get => _columnString; set
            {
                _columnString = value;
                if (ValidateShortValue(value, out short newValue))
                {
                    if (_model._column == newValue)
                    {
                        return;
                    }
                    _model._column = newValue;
                    _model.RaiseLineChange();
                    OnPropertyChanged(() => Column);
                }
                else
                {
                    ValidateShortValue(_model._column.ToString(), out _);
                    _columnString = _model._column.ToString();
                    OnPropertyChanged(() => Column);
                }
            }
        }

        /// <summary>
        /// Same flow as Row for _columnNo, with errors filed under ColumnNo.
        /// </summary>
        public string ColumnNo
        {
            get => _columnNoString; set
            {
                _columnNoString = value;
                if (ValidateShortValue(value, out short newValue))
                {
                    if (_model._columnNo == newValue)
                    {
                        return;
                    }
                    _model._columnNo = newValue;
                    _model.RaiseLineChange();
                    OnPropertyChanged(() => ColumnNo);
                }
                else
                {
                    ValidateShortValue(_model._columnNo.ToString(), out _);
                    _columnNoString = _model._columnNo.ToString();
                    OnPropertyChanged(() => ColumnNo);
                }
            }
        }

        public SequenceLine Model => _model;

        /// <summary>
        /// Position shown for the line, taken from the constructor's index argument; SetProperty
        /// notifies only when the number differs.
        /// </summary>
        public int DisplayIndex
        {
            get => _displayIndex;
            set => SetProperty(ref _displayIndex, value);
        }

        public ResourceComboBoxItem ConditionResource { get; set; }

        public ObservableCollection<ConditionListItemViewModel> Conditions { get; set; }

        public ObservableCollection<CommandTypeComboBoxItem> LogicConnectionTypes { get; set; }

        public ObservableCollection<CommandTypeComboBoxItem> OperationTypes { get; set; }

        public ObservableCollection<ResourceTypeFilterComboBoxItem> ResourceTypeFiltersOperation { get; set; }

        /// <summary>
        /// Changing the filter only re-announces OperationResourceTypes, because that list is
        /// computed from the filter on every read.
        /// </summary>
        public ResourceTypeFilterComboBoxItem SelectedResourceTypeFilterOperation
        {
            get => _selectedResourceTypeFilterOperation;
            set
            {
                if (SetProperty(ref _selectedResourceTypeFilterOperation, value))
                {
                    OnPropertyChanged(() => OperationResourceTypes);
                }
            }
        }

        /// <summary>
        /// True only with "All" plus at least two resource groups. Example: "All", Input and Output
        /// give 3 and show the filter, while a single group gives 2 and hides it.
        /// </summary>
        public bool ResourceTypeFilterOperationAvailable => ResourceTypeFiltersOperation.Count > 2;

        public ObservableCollection<ResourceTypeFilterComboBoxItem> ResourceTypeFiltersAfterOperation { get; set; }

        /// <summary>
        /// Mirror of the operation filter: a change re-announces the computed after-operation list.
        /// </summary>
        public ResourceTypeFilterComboBoxItem SelectedResourceTypeFilterAfterOperation
        {
            get => _selectedResourceTypeFilterAfterOperation;
            set
            {
                if (SetProperty(ref _selectedResourceTypeFilterAfterOperation, value))
                {
                    OnPropertyChanged(() => AfterOperationResourceTypes);
                }
            }
        }

        public bool ResourceTypeFilterAfterOperationAvailable => ResourceTypeFiltersAfterOperation.Count > 2;

        /// <summary>
        /// Choosing the placeholder item, whose Model is null, removes the operation from the
        /// model. A real command creates an empty SequenceParameter when none exists and sets its
        /// CommandType; the old ArgumentType stays until the resource selection changes. The
        /// resource groups are then rebuilt for the new command.
        /// </summary>
        public CommandTypeComboBoxItem SelectedOperationType
        {
            get => _selectedOperationType;
            set
            {
                if (SetProperty(ref _selectedOperationType, value))
                {
                    if (value == null || value.Model == null)
                    {
                        _model.Operation = null;
                    }
                    else
                    {
                        if (_model.Operation == null)
                        {
                            _model.Operation = new SequenceParameter("");
                        }
                        _model.Operation.CommandType = _selectedOperationType.Model;
                    }
                    UpdateOperationResources();
                    OnPropertyChanged(() => OperationResourceAvailable);
                    // The property name is passed explicitly because CallerMemberName would file
                    // the error under SelectedOperationType, a key DisplayError never reads.
                    ValidateOperationResourceSelection(_selectedOperationResourceType, "SelectedOperationResourceType");
                }
            }
        }

        /// <summary>
        /// Built fresh on every read, so bindings see changes only when OperationResourceTypes is
        /// announced. Every rebuild and every resource add or delete does that. With no filter or
        /// the "All" item, all groups are concatenated; otherwise only the group keyed by the
        /// filter's type is returned.
        /// </summary>
        public ObservableCollection<ResourceComboBoxItem> OperationResourceTypes
        {
            get
            {
                var list = new ObservableCollection<ResourceComboBoxItem>();
                if (SelectedResourceTypeFilterOperation == null || !SelectedResourceTypeFilterOperation.ResourceType.HasValue)
                {
                    foreach (var resourceTypes in _resourceArgumentTypesOperation.Values)
                    {
                        list.AddRange(resourceTypes);
                    }
                }
                else
                {
                    // The filter items are created from the same resource types that become the
                    // dictionary keys, so a listed filter finds its group.
                    list.AddRange(_resourceArgumentTypesOperation[SelectedResourceTypeFilterOperation.ResourceType.Value]);
                }
                return list;
            }
        }

        /// <summary>
        /// Pushes the selection state to every condition and selects the first condition when the
        /// line becomes selected, clearing it otherwise.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    foreach (var condition in Conditions)
                    {
                        condition.IsParentSelected = value;
                    }
                    if (value)
                    {
                        SelectedCondition = Conditions[0];
                    }
                    else
                    {
                        SelectedCondition = null;
                    }
                    // Raising both here makes the view recheck the condition buttons whenever the
                    // line's selection changes.
                    AddConditionCommand.RaiseCanExecuteChanged();
                    DeleteConditionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ResourceComboBoxItem SelectedOperationResourceType
        {
            get { return _selectedOperationResourceType; }
            set
            {
                if (SetProperty(ref _selectedOperationResourceType, value))
                {
                    // Null arrives when a type change rebuilds the list, and the placeholder type has no operation.
                    if (_model.Operation != null) _model.Operation.ArgumentType = value?.Model;
                    // Validated under this property's own name through CallerMemberName, so the
                    // missing-resource message appears or clears as soon as a resource is picked.
                    ValidateOperationResourceSelection(_selectedOperationResourceType);
                }
            }
        }

        public ObservableCollection<CommandTypeComboBoxItem> AfterOperationTypes { get; set; }

        /// <summary>
        /// Same pattern as SelectedOperationType for the after-operation. The two HasValue flags
        /// are also re-announced, because they depend on the command as well as the resource.
        /// </summary>
        public CommandTypeComboBoxItem SelectedAfterOperationType
        {
            get => _selectedAfterOperationType;
            set
            {
                if (SetProperty(ref _selectedAfterOperationType, value))
                {
                    if (value == null || value.Model == null)
                    {
                        _model.AfterOperation = null;
                    }
                    else
                    {
                        if (_model.AfterOperation == null)
                        {
                            _model.AfterOperation = new SequenceParameter("");
                        }
                        _model.AfterOperation.CommandType = value.Model;
                    }
                    UpdateAfterOperationResources();
                    OnPropertyChanged(() => SelectedAfterOperationResourceHasValueIsNumber);
                    OnPropertyChanged(() => SelectedAfterOperationResourceHasValueIsBoolean);
                    OnPropertyChanged(() => AfterOperationResourceAvailable);
                    ValidateAfterOperationResourceSelection(_selectedAfterOperationResourceType, "SelectedAfterOperationResourceType");
                }
            }
        }

        /// <summary>
        /// Computed like OperationResourceTypes, from the after-operation groups and filter.
        /// </summary>
        public ObservableCollection<ResourceComboBoxItem> AfterOperationResourceTypes
        {
            get
            {
                var list = new ObservableCollection<ResourceComboBoxItem>();
                if (SelectedResourceTypeFilterAfterOperation == null || !SelectedResourceTypeFilterAfterOperation.ResourceType.HasValue)
                {
                    foreach (var resourceTypes in _resourceArgumentTypesAfterOperation.Values)
                    {
                        list.AddRange(resourceTypes);
                    }
                }
                else
                {
                    list.AddRange(_resourceArgumentTypesAfterOperation[SelectedResourceTypeFilterAfterOperation.ResourceType.Value]);
                }
                return list;
            }
        }

        public ResourceComboBoxItem SelectedAfterOperationResourceType
        {
            get { return _selectedAfterOperationResourceType; }
            set
            {
                if (SetProperty(ref _selectedAfterOperationResourceType, value))
                {
                    // Null arrives when a type change rebuilds the list, and the placeholder type has no after-operation.
                    if (_model.AfterOperation != null) _model.AfterOperation.ArgumentType = value?.Model;
                    OnPropertyChanged(() => SelectedAfterOperationResourceHasValueIsNumber);
                    OnPropertyChanged(() => SelectedAfterOperationResourceHasValueIsBoolean);
                    ValidateAfterOperationResourceSelection(_selectedAfterOperationResourceType);
                    // For numeric resources the stored text is reused and pushed back through
                    // AfterOperationValue, so it is checked against the new type. An empty value
                    // becomes "0" first. Example: a "true" left by a Flag resource fails as Real,
                    // the stored value fails too, and TryParse's 0 is written back as "0".
                    if (SelectedAfterOperationResourceHasValueIsNumber)
                    {
                        _model.AfterOperation.Value = _model.AfterOperation.Value == "" ? "0" : AfterOperationValue;
                        AfterOperationValue = _model.AfterOperation.Value;
                        OnPropertyChanged(() => AfterOperationValue);
                    }
                    else
                    {
                        // Non-numeric resources get no numeric check, so any earlier number
                        // message is cleared rather than left on DisplayError.
                        CleanAfterOperationValueErrors();
                    }
                }
            }
        }

        /// <summary>
        /// Timer counts as a number and Flag as a boolean. The two flags test disjoint
        /// argument types, so at most one is true. Both also require the after-operation command's
        /// Model.HasValue.
        /// </summary>
        public bool SelectedAfterOperationResourceHasValueIsNumber
        {
            get
            {
                if (SelectedAfterOperationResourceType == null || SelectedAfterOperationType?.Model == null)
                {
                    return false;
                }
                return SelectedAfterOperationType.Model.HasValue
                       && (SelectedAfterOperationResourceType.Model.ArgumentTypes == ArgumentTypes.Real
                           || SelectedAfterOperationResourceType.Model.ArgumentTypes == ArgumentTypes.Integer
                           || SelectedAfterOperationResourceType.Model.ArgumentTypes == ArgumentTypes.Timer);
            }
        }

        /// <summary>
        /// Counterpart of the number flag for Input, Output and Flag resources; also false when
        /// either selection or its Model is missing.
        /// </summary>
        public bool SelectedAfterOperationResourceHasValueIsBoolean
        {
            get
            {
                if (SelectedAfterOperationResourceType == null || SelectedAfterOperationType == null ||
                    SelectedAfterOperationResourceType.Model == null || SelectedAfterOperationType.Model == null)
                {
                    return false;
                }
                return SelectedAfterOperationType.Model.HasValue
                       && (SelectedAfterOperationResourceType.Model.ArgumentTypes == ArgumentTypes.Input ||
                           SelectedAfterOperationResourceType.Model.ArgumentTypes == ArgumentTypes.Output ||
                           SelectedAfterOperationResourceType.Model.ArgumentTypes == ArgumentTypes.Flag);
            }
        }

        /// <summary>
        /// False for no command or the placeholder; otherwise the table decides whether the command
        /// takes any resource. That answer also switches the missing-resource message on or off in
        /// ValidateOperationResourceSelection.
        /// </summary>
        public bool OperationResourceAvailable
        {
            get
            {
                if (_selectedOperationType == null || _selectedOperationType.Model == null)
                {
                    return false;
                }
                return _model.Table.HasResources(_selectedOperationType.Model);
            }
        }

        /// <summary>
        /// After-operation counterpart, used the same way by
        /// ValidateAfterOperationResourceSelection.
        /// </summary>
        public bool AfterOperationResourceAvailable
        {
            get
            {
                if (_selectedAfterOperationType == null || _selectedAfterOperationType.Model == null)
                {
                    return false;
                }

                return _model.Table.HasResources(_selectedAfterOperationType.Model);
            }
        }

        /// <summary>
        /// Reads "" when the line has no after-operation, and writes are dropped in that case.
        /// Numeric resources are cleaned per argument type below; other resources store the text
        /// unchanged.
        /// </summary>
        public string AfterOperationValue
        {
            get
            {
                if (_model.AfterOperation == null)
                {
                    return "";
                }

                return _model.AfterOperation.Value;
            }
            set
            {
                if (_model.AfterOperation == null)
                {
                    return;
                }

                if (SelectedAfterOperationResourceHasValueIsNumber)
                {
                    // Spaces are removed first, so "1 000" is checked as "1000".
                    value = value.Replace(" ", "");
                    // The three type checks are separate ifs but compare one Id against different
                    // types, so at most one branch runs.
                    if (_model.AfterOperation.ArgumentType.Id == (int)ArgumentTypes.Real)
                    {
                        // validate numeric input
                        if (ValidateAfterOperationValue(value, out float newValue))
                        {
                            // Accepted text that is empty, "-" or contains a decimal point is
                            // stored as typed, so partial entries such as "3." or "-" survive.
                            // Other text is normalised through the float, e.g. "007" becomes "7".
                            if (string.IsNullOrEmpty(value) || value == "-" || value.Contains("."))
                            {
                                _model.AfterOperation.Value = value;
                            }
                            else
                            {
                                _model.AfterOperation.Value = newValue.ToString();
                            }

                            OnPropertyChanged(() => AfterOperationValue);
                        }
                        else
                        {
                            // Rejected text restores the previous stored value, parsed again and
                            // written back with the fixed culture. Example: typing "1.2.3" over
                            // 2.5 keeps 2.5.
                            ValidateAfterOperationValue(_model.AfterOperation.Value.ToString(), out newValue);
                            _model.AfterOperation.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                            OnPropertyChanged(() => AfterOperationValue);
                        }
                    }
                    // Integer values go through the short validator, so the accepted range is
                    // -32768..32767, and "40000" restores the previous value.
                    if (_model.AfterOperation.ArgumentType.Id == (int)ArgumentTypes.Integer)
                    {
                        if (ValidateShortValue(value, out short newValue))
                        {
                            // Empty and "-" are kept as typed even though the validator reports
                            // them as 0, which lets a negative number be typed one character at a
                            // time.
                            if (string.IsNullOrEmpty(value) || value == "-")
                            {
                                _model.AfterOperation.Value = value;
                            }
                            else
                            {

                                _model.AfterOperation.Value = newValue.ToString();
                            }

                            OnPropertyChanged(() => AfterOperationValue);
                        }
                        else
                        {
                            // Non-numeric or out-of-range text restores the stored value, parsed
                            // and rewritten. Example: "40000" over "120" leaves "120".
                            ValidateShortValue(_model.AfterOperation.Value.ToString(), out newValue);
                            _model.AfterOperation.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                            OnPropertyChanged(() => AfterOperationValue);
                        }

                    }
                    if (_model.AfterOperation.ArgumentType.Id == (int)ArgumentTypes.Timer)
                    {
                        // negative values are not allowed
                        if (value.Contains("-"))
                        {
                            // Any minus sign, even inside text like "5-", resets the value to "0"
                            // before parsing is tried.
                            _model.AfterOperation.Value = "0";
                            OnPropertyChanged(() => AfterOperationValue);
                            return;
                        }
                        // Timer values use the short range without the sign, so 0..32767 is
                        // accepted; an empty box is kept as typed.
                        if (ValidateShortValue(value, out short newValue))
                        {
                            if (string.IsNullOrEmpty(value))
                            {
                                _model.AfterOperation.Value = value;
                            }
                            else
                            {
                                _model.AfterOperation.Value = newValue.ToString();
                            }

                            OnPropertyChanged(() => AfterOperationValue);
                        }
                        else
                        {
                            ValidateShortValue(_model.AfterOperation.Value.ToString(), out newValue);
                            _model.AfterOperation.Value = newValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                            OnPropertyChanged(() => AfterOperationValue);
                        }
                    }
                }
                else
                {
                    // Boolean and other non-numeric values skip validation and notify only on an
                    // actual change.
                    if (_model.AfterOperation.Value == value)
                    {
                        return;
                    }
                    _model.AfterOperation.Value = value;
                    OnPropertyChanged(() => AfterOperationValue);
                }
            }
        }

        /// <summary>
        /// Set by IsSelected and by DeleteConditionCommand; the delete command removes whichever
        /// condition is held here.
        /// </summary>
        public ConditionListItemViewModel SelectedCondition
        {
            get => _selectedCondition;
            set => SetProperty(ref _selectedCondition, value);
        }

        /// <summary>
        /// Reads the tag's name, or "" when the line has none. Blank or whitespace input is
        /// ignored, so a label cannot be cleared here. The first name asks the table for a label
        /// through GetLabel and attaches it only when that succeeds; later names rename the
        /// existing tag in place.
        /// </summary>
        public string Label
        {
            get
            {
                if (_model.Tag == null)
                {
                    return "";
                }
                return _model.Tag.Name;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (_model.Tag == null)
                    {
                        IArgumentType label;
                        if (_model.Table.GetLabel(out label))
                        {
                            label.Name = value;
                            _model.Tag = label;
                        }
                    }
                    else
                    {
                        _model.Tag.Name = value;
                    }
                }
            }
        }

        public DelegateCommand AddConditionCommand { get; set; }

        public DelegateCommand DeleteConditionCommand { get; set; }


        #region ErrorModel

        /// <summary>
        /// Messages keyed by property name. Lists are reused and cleared between validations, so a
        /// key can exist with zero messages; that is why HasErrors and DisplayError test Count
        /// rather than the key.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        #endregion 

        /// <summary>
        /// The dictionaries and filter collections are created before any selection is set, because
        /// the selected-type setters rebuild them immediately.
        /// </summary>
        public SequenceLineViewModel(SequenceLine model, Sequence parentSequence, int index)
        {
            _resourceArgumentTypesAfterOperation = new Dictionary<ArgumentTypes, ObservableCollection<ResourceComboBoxItem>>();
            _resourceArgumentTypesOperation = new Dictionary<ArgumentTypes, ObservableCollection<ResourceComboBoxItem>>();

            _parentSequence = parentSequence;
            _model = model;
            _rowString = _model._row.ToString();
            _rowNoString = _model._rowNo.ToString();
            _columnString = _model._column.ToString();
            _columnNoString = _model._columnNo.ToString();
            DisplayIndex = index;
            AddConditionCommand = new DelegateCommand(AddConditionCommandExecute, AddConditionCommandCanExecute);
            DeleteConditionCommand = new DelegateCommand(DeleteConditionCommandExecute, DeleteConditionCommandCanExecute);
            LogicConnectionTypes = new ObservableCollection<CommandTypeComboBoxItem>();
            // Logic commands from the table fill the connection list; its first entry is the
            // default for conditions added later.
            UpdateLogicConditionTypes();
            Conditions = new ObservableCollection<ConditionListItemViewModel>();
            // The first condition is created unconditionally; the second and third are added only
            // when the model holds them with an argument type.
            Conditions.Add(new ConditionListItemViewModel(this, _model, 0));
            if (_model.SecondCondition != null && _model.SecondCondition.ArgumentType != null)
            {
                Conditions.Add(new ConditionListItemViewModel(this, _model, 1));
            }
            if (_model.ThirdCondition != null && _model.ThirdCondition.ArgumentType != null)
            {
                Conditions.Add(new ConditionListItemViewModel(this, _model, 2));
            }

            // Each condition's error changes are forwarded, so this line's HasErrors and
            // DisplayError follow them.
            foreach (var conditionListItemViewModel in Conditions)
            {
                conditionListItemViewModel.ErrorsChanged += ConditionOnErrorsChanged;
            }


            // Must exist before SelectedOperationType is assigned, because that setter clears and
            // refills this collection through UpdateOperationResources.
            ResourceTypeFiltersOperation = new ObservableCollection<ResourceTypeFilterComboBoxItem>();
            OperationTypes = new ObservableCollection<CommandTypeComboBoxItem>();
            UpdateOperationTypes();
            if (model.Operation != null)
            {
                // The saved operation is matched to the list by command name, then its resource by
                // the argument itself, so labels of one name stay apart. No match leaves nothing
                // selected.
                foreach (var priot in OperationTypes)
                {
                    if (priot.Model?.Name == model.Operation.CommandType.Name)
                    {
                        SelectedOperationType = priot;
                        foreach (var resource in OperationResourceTypes)
                        {
                            if (resource.Model == model.Operation.ArgumentType)
                            {
                                SelectedOperationResourceType = resource;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // With no saved operation, the first item is selected: the placeholder with a null
                // model. That keeps Operation null and runs one resource rebuild, so the filter
                // list holds "All".
                SelectedOperationType = OperationTypes.FirstOrDefault();
            }

            ResourceTypeFiltersAfterOperation = new ObservableCollection<ResourceTypeFilterComboBoxItem>();
            AfterOperationTypes = new ObservableCollection<CommandTypeComboBoxItem>();
            UpdateAfterOperationTypes();
            if (model.AfterOperation != null)
            {
                // The saved after-operation command is matched by name, like the operation. Its
                // resource is also matched by name and the loop has no break, so among several
                // resources sharing that name the last one is selected.
                foreach (var priot in AfterOperationTypes)
                {
                    if (priot.Model?.Name == model.AfterOperation.CommandType.Name)
                    {
                        SelectedAfterOperationType = priot;
                        foreach (var resource in AfterOperationResourceTypes)
                        {
                            if (resource.Model?.Name == model.AfterOperation.ArgumentType?.Name)
                            {
                                SelectedAfterOperationResourceType = resource;
                            }
                        }
                    }
                }
            }
            else
            {
                // Same placeholder default as for the operation.
                SelectedAfterOperationType = AfterOperationTypes.FirstOrDefault();
            }

        }

        /// <summary>
        /// A new condition takes the next index, so indices stay 0..n-1. It starts on the first
        /// logic connection, follows the line's selection state, and reports errors like the
        /// constructor-built ones.
        /// </summary>
        private void AddConditionCommandExecute()
        {
            var conditionListItemViewModel = new ConditionListItemViewModel(this, _model, Conditions.Count);
            conditionListItemViewModel.SelectedLogicConnection = LogicConnectionTypes.FirstOrDefault();
            conditionListItemViewModel.IsParentSelected = IsSelected;
            conditionListItemViewModel.ErrorsChanged += ConditionOnErrorsChanged;
            Conditions.Add(conditionListItemViewModel);
            AddConditionCommand.RaiseCanExecuteChanged();
            DeleteConditionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Three matches the condition indices 0, 1 and 2 that the constructor can build from the
        /// model.
        /// </summary>
        private bool AddConditionCommandCanExecute()
        {
            return Conditions.Count < 3;
        }

        /// <summary>
        /// Expects SelectedCondition to be set; IsSelected sets one when the line becomes selected.
        /// The model is destroyed and the handler detached before removal, then the remaining items
        /// are renumbered and the first becomes selected.
        /// </summary>
        private void DeleteConditionCommandExecute()
        {
            SelectedCondition.DestroyModel();
            SelectedCondition.ErrorsChanged -= ConditionOnErrorsChanged;
            Conditions.Remove(SelectedCondition);
            // Example: deleting index 1 of three renumbers the former index 2 to 1.
            UpdateConditionIndices();
            AddConditionCommand.RaiseCanExecuteChanged();
            DeleteConditionCommand.RaiseCanExecuteChanged();
            SelectedCondition = Conditions[0];
        }

        private bool DeleteConditionCommandCanExecute()
        {
            return Conditions.Count > 1;
        }

        private void UpdateConditionIndices()
        {
            int index = 0;
            foreach (var item in Conditions)
            {
                item.UpdateIndex(index);
                index++;
            }
        }

        /// <summary>
        /// Cleared first so repeated calls do not duplicate entries; unlike the operation lists,
        /// this one has no placeholder item.
        /// </summary>
        private void UpdateLogicConditionTypes()
        {
            LogicConnectionTypes.Clear();
            var logicCommands = _model.Table.GetCommands(InstructionTypes.Logic);

            foreach (var command in logicCommands)
            {
                LogicConnectionTypes.Add(new CommandTypeComboBoxItem(command));
            }
        }

        /// <summary>
        /// The leading item wraps null and stands for no operation; SelectedOperationType handles
        /// it by clearing the model's Operation.
        /// </summary>
        private void UpdateOperationTypes()
        {
            OperationTypes.Clear();
            OperationTypes.Add(new CommandTypeComboBoxItem(null));
            var operationCommands = _model.Table.GetCommands(InstructionTypes.Operation);

            foreach (var command in operationCommands)
            {
                OperationTypes.Add(new CommandTypeComboBoxItem(command));
            }
        }

        /// <summary>
        /// Same layout as UpdateOperationTypes, including the null placeholder, for after-operation
        /// commands.
        /// </summary>
        private void UpdateAfterOperationTypes()
        {
            AfterOperationTypes.Clear();
            AfterOperationTypes.Add(new CommandTypeComboBoxItem(null));
            var afterOperationCommands = _model.Table.GetCommands(InstructionTypes.AfterOperation);

            foreach (var command in afterOperationCommands)
            {
                AfterOperationTypes.Add(new CommandTypeComboBoxItem(command));
            }
        }

        /// <summary>
        /// Same steps as UpdateOperationResources, but without the Program and Label exclusions.
        /// </summary>
        private void UpdateAfterOperationResources()
        {
            var selectedResourceTypeFilterAfterOperation = SelectedResourceTypeFilterAfterOperation;
            ResourceTypeFiltersAfterOperation.Clear();
            ResourceTypeFiltersAfterOperation.Add(new ResourceTypeFilterComboBoxItem("All"));
            // The backing field is nulled directly, so the filter restored below counts as a
            // change and re-announces the list.
            _selectedResourceTypeFilterAfterOperation = null;
            if (_resourceTypesAfterOperation != null)
            {
                foreach (var resourceType in _resourceTypesAfterOperation)
                {
                    // Unsubscribing first stops the previous command's resource types from calling
                    // into this line.
                    resourceType.ResourceTypeChange -= OnResourceTypeAfterOperationChange;
                }
            }
            _resourceArgumentTypesAfterOperation.Clear();

            if (SelectedAfterOperationType != null && SelectedAfterOperationType.Model != null)
            {
                _resourceTypesAfterOperation = _model.Table.GetResources(SelectedAfterOperationType.Model);

                foreach (var resourceType in _resourceTypesAfterOperation)
                {
                    ResourceTypeFiltersAfterOperation.Add(new ResourceTypeFilterComboBoxItem(resourceType.Types.ToString(), resourceType.Types));
                    // Dictionary.Add throws if two resource types returned for one command share
                    // the same Types value.
                    _resourceArgumentTypesAfterOperation.Add(resourceType.Types, new ObservableCollection<ResourceComboBoxItem>());
                    resourceType.ResourceTypeChange += OnResourceTypeAfterOperationChange;
                    foreach (var resource in resourceType.ArgumentList)
                    {
                        InsertResourceViewModel(_resourceArgumentTypesAfterOperation[resourceType.Types], resource);
                    }
                }
            }
            OnPropertyChanged("AfterOperationResourceTypes");

            // The previous filter is restored when the new command offers the same type; otherwise
            // "All" is selected. Every "All" item has no ResourceType, so a previous "All" matches
            // the new one.
            if (selectedResourceTypeFilterAfterOperation != null)
            {
                foreach (var comboBoxItem in ResourceTypeFiltersAfterOperation)
                {
                    if (comboBoxItem.ResourceType == selectedResourceTypeFilterAfterOperation.ResourceType)
                    {
                        SelectedResourceTypeFilterAfterOperation = comboBoxItem;
                    }
                }
                if (SelectedResourceTypeFilterAfterOperation == null)
                {
                    SelectedResourceTypeFilterAfterOperation = ResourceTypeFiltersAfterOperation.FirstOrDefault();
                }
            }
            else
            {
                SelectedResourceTypeFilterAfterOperation = ResourceTypeFiltersAfterOperation.FirstOrDefault();
            }
            OnPropertyChanged(() => ResourceTypeFilterAfterOperationAvailable);
            // Named explicitly, because a new command can add or remove the need for a resource.
            ValidateAfterOperationResourceSelection(_selectedAfterOperationResourceType, "SelectedAfterOperationResourceType");
        }

        /// <summary>
        /// Parses text as a short and records messages under the calling property's name. Empty
        /// text and a lone "-" succeed with 0 but leave an "Empty Input." message, so the caller
        /// stores them while HasErrors turns true. A valid number clears the list and raises
        /// ErrorsChanged. Unparsable or out-of-range text returns false after clearing the list,
        /// without raising.
        /// </summary>
        private bool ValidateShortValue(string newValueString, out short newValue, [CallerMemberName] string callerMemberName = "")
        {
            List<string> errors;
            if (!_errors.TryGetValue(callerMemberName, out errors))
            {
                errors = new List<string>();
                // Stored at once, so even a first failed parse leaves an empty entry for the key.
                _errors[callerMemberName] = errors;
            }
            else
            {
                errors.Clear();
            }

            if (string.IsNullOrEmpty(newValueString))
            {
                errors.Add("Empty Input.");
                newValue = 0;
                RaiseErrorsChanged(callerMemberName);
                return true;
            }
            if (!short.TryParse(newValueString, out newValue))
            {                
                if (newValueString == "-")
                {
                    errors.Add("Empty Input.");
                    newValue = 0;
                    RaiseErrorsChanged(callerMemberName);
                    return true;
                }
                Console.WriteLine("parse error");
                return false;
            }
            _errors[callerMemberName] = errors;
            if (errors.Count > 0)
            {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }
            RaiseErrorsChanged(callerMemberName);

            return true;
        }

        /// <summary>
        /// Rebuilds the operation filter list and resource groups for the current command. The old
        /// filter choice is saved, the filter list restarts with "All", the old resource types are
        /// unsubscribed and the groups cleared. Each resource type of the new command then adds a
        /// filter item, a group and a subscription, and its arguments fill the group.
        /// </summary>
        private void UpdateOperationResources()
        {
            var selectedResourceTypeFilterOperation = SelectedResourceTypeFilterOperation;
            ResourceTypeFiltersOperation.Clear();
            ResourceTypeFiltersOperation.Add(new ResourceTypeFilterComboBoxItem("All"));
            // Nulled through the field rather than the property, so no notification fires
            // mid-rebuild and the later restore is seen as a change.
            _selectedResourceTypeFilterOperation = null;
            if (_resourceTypesOperation != null)
            {
                foreach (var resourceType in _resourceTypesOperation)
                {
                    resourceType.ResourceTypeChange -= OnResourceTypeOperationChange;
                }
            }
            _resourceArgumentTypesOperation.Clear();

            if (SelectedOperationType != null && SelectedOperationType.Model != null)
            {
                _resourceTypesOperation = _model.Table.GetResources(SelectedOperationType.Model);

                foreach (var resourceType in _resourceTypesOperation)
                {
                    ResourceTypeFiltersOperation.Add(new ResourceTypeFilterComboBoxItem(resourceType.Types.ToString(), resourceType.Types));
                    _resourceArgumentTypesOperation.Add(resourceType.Types, new ObservableCollection<ResourceComboBoxItem>());
                    resourceType.ResourceTypeChange += OnResourceTypeOperationChange;
                    foreach (var resource in resourceType.ArgumentList)
                    {
                        // Program resources leave out the parent sequence's own index and index
                        // 1. Label resources below leave out this line's own label.
                        if (resource.ArgumentTypes == ArgumentTypes.Program)
                        {
                            if (resource.Index == _parentSequence.Index || resource.Index == 1)
                            {
                                continue;
                            }
                        }
                        if (resource.ArgumentTypes == ArgumentTypes.Label)
                        {
                            if (resource == Model.Tag)
                            {
                                continue;
                            }
                        }
                        InsertResourceViewModel(_resourceArgumentTypesOperation[resourceType.Types], resource);
                    }
                }
            }
            OnPropertyChanged("OperationResourceTypes");

            // Example: with Input chosen and a new command that offers only Output, no item
            // matches, so the filter falls back to "All".
            if (selectedResourceTypeFilterOperation != null)
            {
                foreach (var comboBoxItem in ResourceTypeFiltersOperation)
                {
                    if (comboBoxItem.ResourceType == selectedResourceTypeFilterOperation.ResourceType)
                    {
                        SelectedResourceTypeFilterOperation = comboBoxItem;
                    }
                }
                if (SelectedResourceTypeFilterOperation == null)
                {
                    SelectedResourceTypeFilterOperation = ResourceTypeFiltersOperation.FirstOrDefault();
                }
            }
            else
            {
                SelectedResourceTypeFilterOperation = ResourceTypeFiltersOperation.FirstOrDefault();
            }
            // Availability depends on the new group count; for example, "All" plus one group hides
            // the filter.
            OnPropertyChanged(() => ResourceTypeFilterOperationAvailable);
            // Revalidated by name, because the new command may or may not take resources.
            ValidateOperationResourceSelection(_selectedOperationResourceType, "SelectedOperationResourceType");
        }

        /// <summary>
        /// Types that are not in the current groups are ignored. Added and Deleted republish the
        /// list and revalidate, because the selection error depends on availability. Update
        /// refreshes the existing item in place.
        /// </summary>
        private void OnResourceTypeAfterOperationChange(object sender, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            // The sender is taken to be the ResourceType whose list changed; its Types value picks
            // the group.
            var changedResourceType = sender as ResourceType;

            if (!_resourceArgumentTypesAfterOperation.ContainsKey(changedResourceType.Types))
            {
                return;
            }
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                InsertResourceViewModel(_resourceArgumentTypesAfterOperation[changedResourceType.Types], resourceTypeChangeEventArgs.ArgumentType);
                OnPropertyChanged("AfterOperationResourceTypes");
                OnPropertyChanged(() => AfterOperationResourceAvailable);
                ValidateAfterOperationResourceSelection(_selectedAfterOperationResourceType, "SelectedAfterOperationResourceType");
            }
            else if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveResourceViewModel(_resourceArgumentTypesAfterOperation[changedResourceType.Types], resourceTypeChangeEventArgs.ArgumentType);
                OnPropertyChanged("AfterOperationResourceTypes");
                OnPropertyChanged(() => AfterOperationResourceAvailable);
                ValidateAfterOperationResourceSelection(_selectedAfterOperationResourceType, "SelectedAfterOperationResourceType");
            }
            else if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Update)
            {
                UpdateResourceViewModel(_resourceArgumentTypesAfterOperation[changedResourceType.Types], resourceTypeChangeEventArgs.ArgumentType);
            }
        }

        /// <summary>
        /// Keeps the operation groups in step with resource changes after the initial build, using
        /// the same three cases as the after-operation handler.
        /// </summary>
        private void OnResourceTypeOperationChange(object sender, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            var changedResourceType = sender as ResourceType;

            // Changes for a type with no group in the current command's dictionary are skipped.
            if (!_resourceArgumentTypesOperation.ContainsKey(changedResourceType.Types))
            {
                return;
            }
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                InsertResourceViewModel(_resourceArgumentTypesOperation[changedResourceType.Types], resourceTypeChangeEventArgs.ArgumentType);
                OnPropertyChanged("OperationResourceTypes");
                OnPropertyChanged(() => OperationResourceAvailable);
                ValidateOperationResourceSelection(_selectedOperationResourceType, "SelectedOperationResourceType");
            }
            else if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveResourceViewModel(_resourceArgumentTypesOperation[changedResourceType.Types], resourceTypeChangeEventArgs.ArgumentType);
                OnPropertyChanged("OperationResourceTypes");
                OnPropertyChanged(() => OperationResourceAvailable);
                ValidateOperationResourceSelection(_selectedOperationResourceType, "SelectedOperationResourceType");
            }
            else if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Update)
            {
                UpdateResourceViewModel(_resourceArgumentTypesOperation[changedResourceType.Types], resourceTypeChangeEventArgs.ArgumentType);
            }
        }

        /// <summary>
        /// Each argument gets its own combo item, so an argument listed for both the operation and
        /// the after-operation has two separate items.
        /// </summary>
        private void InsertResourceViewModel(ObservableCollection<ResourceComboBoxItem> resourceList, IArgumentType argument)
        { 
            resourceList.Add(new ResourceComboBoxItem(argument));
        }

        /// <summary>
        /// Matches by reference and removes only the first match. Returning right after Remove
        /// avoids continuing to enumerate a modified collection, which would throw.
        /// </summary>
        private void RemoveResourceViewModel(ObservableCollection<ResourceComboBoxItem> resourceList, IArgumentType argument)
        {
            foreach (var resourceComboBoxItem in resourceList)
            {
                if (resourceComboBoxItem.Model == argument)
                {
                    resourceList.Remove(resourceComboBoxItem);
                    return;
                }
            }
        }

        /// <summary>
        /// Matches by reference and asks only the first matching item to refresh itself; the lists
        /// are not re-announced.
        /// </summary>
        private void UpdateResourceViewModel(ObservableCollection<ResourceComboBoxItem> resourceList, IArgumentType argument)
        {
            foreach (var resourceComboBoxItem in resourceList)
            {
                if (resourceComboBoxItem.Model == argument)
                {
                    resourceComboBoxItem.Update();
                    return;
                }
            }
        }

        /// <summary>
        /// Forwards a condition's error change under that condition's property name, which also
        /// refreshes this line's HasErrors, DisplayError and the model's hint.
        /// </summary>
        private void ConditionOnErrorsChanged(object sender, DataErrorsChangedEventArgs dataErrorsChangedEventArgs)
        {
            RaiseErrorsChanged(dataErrorsChangedEventArgs.PropertyName);
        }

        #region dataErrorInfo Members


        /// <summary>
        /// Returns null for a property that has never been validated, and possibly an empty list
        /// for one that has.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            _errors.TryGetValue(propertyName, out List<string> errorsForName);
            return errorsForName;
        }

        /// <summary>
        /// Returns one message in priority order: the first condition with errors, then the missing
        /// operation resource, then the missing after-operation resource, then the after-operation
        /// value. Returns "" when none of them holds a message.
        /// </summary>
        public string DisplayError
        {
            get
            {
                foreach (var condition in Conditions)
                {
                    if (condition.HasErrors)
                    {
                        return condition.DisplayError;
                    }
                }
                if (_errors.ContainsKey("SelectedOperationResourceType") && _errors["SelectedOperationResourceType"].Count > 0)
                {
                    return _errors["SelectedOperationResourceType"].FirstOrDefault();
                }
                if (_errors.ContainsKey("SelectedAfterOperationResourceType") && _errors["SelectedAfterOperationResourceType"].Count > 0)
                {
                    return _errors["SelectedAfterOperationResourceType"].FirstOrDefault();
                }
                if (_errors.ContainsKey("AfterOperationValue") && _errors["AfterOperationValue"].Count > 0)
                {
                    return _errors["AfterOperationValue"].FirstOrDefault();
                }

                return "";
            }
        }

        /// <summary>
        /// A key with an empty list does not count, so cleared lists left in _errors keep HasErrors
        /// false.
        /// </summary>
        public bool HasErrors => _errors.Values.FirstOrDefault(l => l.Count > 0) != null || Conditions.Any(c => c.HasErrors);

        #endregion 

        #region SequenceLine transition specific validation

        /// <summary>
        /// Adds a message only while a real after-operation command that takes resources has none
        /// picked. Otherwise an existing list is cleared in place and no new list is stored, so the
        /// key ends with no message. The change is raised either way.
        /// </summary>
        private void ValidateAfterOperationResourceSelection(ResourceComboBoxItem selectedAfterOperationResource, [CallerMemberName] string propertyName = "")
        {
            List<string> errors;
            if (!_errors.TryGetValue(propertyName, out errors))
            {
                errors = new List<string>();
            }
            else
            {
                errors.Clear();
            }             

            if (_selectedAfterOperationType != null && _selectedAfterOperationType.Model != null && AfterOperationResourceAvailable)
            {
                if (selectedAfterOperationResource == null || selectedAfterOperationResource.Model == null)
                {
                    errors.Add($"No resource selected for the after-operation {_selectedAfterOperationType.DisplayString}.");
                }
                _errors[propertyName] = errors;
            }

            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Operation counterpart. Example: a command with resources and a placeholder resource
        /// whose Model is null gives "No resource selected for the operation" followed by the
        /// command's display text.
        /// </summary>
        private void ValidateOperationResourceSelection(ResourceComboBoxItem selectedOperationResource, [CallerMemberName] string propertyName = "")
        {
            List<string> errors;

            if (!_errors.TryGetValue(propertyName, out errors))
            {
                errors = new List<string>();
            }
            else
            {
                errors.Clear();
            }

            if (_selectedOperationType != null && _selectedOperationType.Model != null && OperationResourceAvailable)
            {
                if (selectedOperationResource == null || selectedOperationResource.Model == null)
                {
                    errors.Add($"No resource selected for the operation {_selectedOperationType.DisplayString}.");
                }
                _errors[propertyName] = errors;
            }

            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Float validator for Real after-operation values, recording under the caller's name.
        /// Empty text succeeds as 0 with a message, and more than one "." fails. A trailing "." is
        /// completed with "0" before parsing, so "3." reads as 3. A lone "-" succeeds as 0 with
        /// "Empty Input.", and other unparsable text fails without raising.
        /// </summary>
        private bool ValidateAfterOperationValue(string newValueString, out float newValue, [CallerMemberName] string callerMemberName = "")
        {
            List<string> errors;

            if (!_errors.TryGetValue(callerMemberName, out errors))
            {
                errors = new List<string>();
            }
            else
            {
                errors.Clear();
            }

            if (newValueString == "")
            {
                errors.Add("The After-Operation value input should not be empty.");
                newValue = 0;
                RaiseErrorsChanged(callerMemberName);
                return true;
            }

            bool didSucceed;

            // Example: "1.2.3" splits into three parts and is rejected before any parse.
            var splitString = newValueString.Split('.');
            if (splitString.Length > 2)
            {
                newValueString = splitString[0] + "." + splitString[1];
                newValue = 0;
                return false;
            }
            if (newValueString.EndsWith("."))
            {
                didSucceed = float.TryParse(newValueString + "0", NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            else
            {
                didSucceed = float.TryParse(newValueString, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            if (!didSucceed)
            {
                if (newValueString == "-")
                {
                    errors.Add("Empty Input.");
                    newValue = 0;
                    RaiseErrorsChanged(callerMemberName);
                    return true;
                }
                Console.WriteLine("parse error");
                return false;
            }
            _errors[callerMemberName] = errors;
            if (errors.Count > 0)
            {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }
            RaiseErrorsChanged(callerMemberName);

            return true;
        }

        /// <summary>
        /// Does nothing until AfterOperationValue has been validated once, because only then does
        /// the key exist.
        /// </summary>
        private void CleanAfterOperationValueErrors()
        {
            if (_errors.ContainsKey("AfterOperationValue"))
            {
                _errors["AfterOperationValue"]?.Clear();
                RaiseErrorsChanged("AfterOperationValue");
            }    
        }

        #endregion

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// Single exit for error changes. The model's HasErrorHint is refreshed from HasErrors,
        /// then DisplayError and HasErrors are re-announced, then INotifyDataErrorInfo listeners
        /// are told about the given property.
        /// </summary>
        public void RaiseErrorsChanged(string propertyName)
        {
            _model.HasErrorHint = HasErrors;
            OnPropertyChanged("DisplayError");
            OnPropertyChanged("HasErrors");
            if (ErrorsChanged != null)
            {
                DataErrorsChangedEventArgs args = new DataErrorsChangedEventArgs(propertyName);
                ErrorsChanged(this, args);
            }
        }
    }
}
