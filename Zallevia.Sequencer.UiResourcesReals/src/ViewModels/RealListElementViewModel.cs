/*
 * Wraps one real-valued resource model as an editable list row and reports validation problems
 * through INotifyDataErrorInfo. The value is kept as text apart from the model's float, so the
 * text the user typed stays on screen. Text is parsed with a period as decimal separator and
 * written to the model only if validation accepts it. Messages are stored per calling property
 * name, and each time errors are raised the current HasErrors is copied into the model's error
 * hint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiResourcesReals.ViewModels
{
    public class RealListElementViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// One-based position shown in the list. It is set by the owning list and is separate from
        /// the model's Index.
        /// </summary>
        private int _displayIndex;
        private Entities.Logic.Type.Real _model;
        private string _valueString;

        public Entities.Logic.Type.Real Model
        {
            get { return _model; }
        }

        public int Index
        {
            get { return _model.Index; }
        }

        public int DisplayIndex
        {
            get
            {
                return _displayIndex;
            }
            set
            {
                SetProperty(ref _displayIndex, value);
            }
        }

        public string Name
        {
            get
            {
                return _model.Name;
            }
            set
            {
                // Blank or whitespace-only names are dropped silently, so the model keeps its old
                // name and no notification is raised.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                if (_model.Name == value)
                {
                    return;
                }
                _model.Name = value;
                OnPropertyChanged();
            }
        }

        public string DefaultValue
        {
            get
            {
                return _valueString;
            }
            set
            {
                // The raw text is stored before validation, so the getter returns the text as
                // typed. For example, "3." stays "3." while the model receives 3.
                _valueString = value;
                float val = 0.0f;
                // CallerMemberName makes the validator file its messages under "DefaultValue".
                // Empty input counts as accepted: the model becomes 0 while an "Empty Input."
                // error is kept.
                if(ValidateDoubleValue(value, out val))
                {
                    // An unchanged numeric value leaves the model alone and raises no
                    // notification.
                    if (_model.Value.Equals(val))
                    {
                        return;
                    }
                    _model.Value = (float) val;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(_model.Value.ToString(), out val);
                    // Rejected text is replaced by the model's current value. For example, typing
                    // "abc" while the model holds 2.5 shows "2.5" again.
                    _valueString = _model.Value.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Maps a property name to its messages. A property whose list is empty counts as free of
        /// errors.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public RealListElementViewModel(Entities.Logic.Type.Real model, int displayIndex)
        {
            _model = model;
            // The initial text uses the same period-based culture that parsing uses, so the text
            // round-trips.
            _valueString = _model.Value.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _displayIndex = displayIndex;
        }

        /// <summary>
        /// Raises change notifications so bindings re-read Name and DisplayIndex after the model or
        /// the numbering changed elsewhere.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged("ValueIndex");
            OnPropertyChanged("Name");
            OnPropertyChanged("DisplayIndex");
        }

        /// <summary>
        /// Returns null for a property that has never been validated, because TryGetValue leaves
        /// the out value at its default.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForname;
            _errors.TryGetValue(propertyName, out errorsForname);
            return errorsForname;
        }

        public bool HasErrors
        {
            get
            {
                // True as soon as any property holds at least one message.
                if (_errors.Values.FirstOrDefault(l => l.Count > 0) != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Returns true when the value may be written to the model. Empty text and a lone "-" are
        /// accepted as 0 but leave an "Empty Input." message. Malformed text returns false.
        /// </summary>
        private bool ValidateDoubleValue(string newValueString, out float newValue, [CallerMemberName] string callerMemberName = "")
        {
            List<string> errors;
            // One list per property is reused and cleared, so messages from the previous edit of
            // that property are dropped.
            if (!_errors.TryGetValue(callerMemberName, out errors))
            {
                errors = new List<string>();
                _errors[callerMemberName] = errors;
            }
            else
            {
                errors.Clear();
            }

            if (string.IsNullOrEmpty(newValueString))
            {
                errors.Add("Empty Input.");
                newValue = 0.0f;
                RaiseErrorsChanged(callerMemberName);
                return true;
            }

            bool isParseable;
            var numbers = newValueString.Split('.');
            // More than one period rejects the input. For example, "1.2.3" splits into three
            // parts.
            if (numbers.Length > 2)
            {
                newValueString = numbers[0] + '.' + numbers[1];
                newValue = 0.0f;
                return false;
            }
            // A trailing period gets a "0" appended before parsing, so "3." is read as "3.0".
            if (newValueString.EndsWith("."))
            {
                isParseable = float.TryParse(newValueString + 0, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            
            else
            {
                isParseable = float.TryParse(newValueString, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            if (!isParseable)
            {
                // A lone minus sign is treated like empty input: it is accepted as 0 with an
                // "Empty Input." message.
                if (newValueString == "-")
                {
                    errors.Add("Empty Input.");
                    newValue = 0.0f;
                    RaiseErrorsChanged(callerMemberName);
                    return true;
                }
                System.Console.WriteLine("parse error");
                return false;
            }
            if (errors.Count > 0)
            {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }
            RaiseErrorsChanged(callerMemberName);
            return true;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// The model's hint is updated before listeners are told, so handlers of ErrorsChanged see
        /// a matching model state.
        /// </summary>
        public void RaiseErrorsChanged(string propertyName)
        {
            _model.HasErrorHint = HasErrors;
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
