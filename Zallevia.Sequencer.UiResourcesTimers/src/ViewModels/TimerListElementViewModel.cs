/*
 * Wraps one Timer model for a list row, exposing its name, its value as editable text and a
 * 1-based display position. Name and value edits are written straight into the model. The value
 * text is accepted only if it parses as a non-negative 16-bit integer; otherwise the text is reset
 * to the model's current value. Validation messages are kept per property name and reported
 * through INotifyDataErrorInfo, and whenever they change, the model's HasErrorHint is set to
 * whether any message exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Zallevia.Sequencer.Entities.Logic.Type;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesTimers.ViewModels
{
    public class TimerListElementViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Validation messages keyed by the property that raised them, as filled in by
        /// ValidateShortValue.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        private int _displayIndex;
        private Timer _model;
        private string _valueString;

        public Timer Model
        {
            get { return _model; }
        }

        /// <summary>
        /// The model's own index, used for deletion; DisplayIndex is only the row position shown.
        /// </summary>
        public int Index
        {
            get { return _model.Index; }
        }

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                SetProperty(ref _displayIndex, value);
            }
        }

        public String Name
        {
            get { return _model.Name; }
            set
            {
                // Blank or unchanged names are ignored, so no change notification is raised for
                // them.
                if (String.IsNullOrWhiteSpace(value))
                    return;
                if (_model.Name == value)
                    return;
                _model.Name = value;
                OnPropertyChanged();
            }
        }


        public string DefaultValue
        {
            get { return _valueString; }
            set
            {
                _valueString = value;
                Int16 validatedShort;
                // Empty text counts as valid with value 0 but records "Empty Input."; "-5" parses
                // but fails the sign check, and "40000" exceeds Int16's 32767 limit, so both fall
                // into the else branch.
                if (ValidateShortValue(value, out validatedShort) && validatedShort >= 0)
                {
                    if (_model.Value == validatedShort)
                        return;
                    _model.Value = validatedShort;
                    OnPropertyChanged();
                }
                else
                {
                    //input value not correct. bring back last value
                    ValidateShortValue(_model.Value.ToString(), out validatedShort);
                    _valueString = _model.Value.ToString();
                    OnPropertyChanged();
                }
            }
        }

        public TimerListElementViewModel(Timer model, int displayIndex)
        {
            _model = model;
            _valueString = _model.Value.ToString();
            _displayIndex = displayIndex;
        }

        public void Update()
        {
            OnPropertyChanged("ValueIndex");
            OnPropertyChanged("Name");
            OnPropertyChanged("DisplayIndex");
        }

        #region Error Validation

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns null when the property has never been validated.
            List<string> errorsForName;
            _errors.TryGetValue(propertyName, out errorsForName);
            return errorsForName;
        }

        public bool HasErrors
        {
            get
            {
                // True when any property's message list is non-empty; lists left empty by earlier
                // checks do not count.
                var firstError = _errors.Values.FirstOrDefault(l => l.Count > 0);
                //display error hint if there are errors
                //remove error hint if no errors exist anymore
                return (firstError != null);
            }
        }

        private bool ValidateShortValue(String newValueString, out Int16 newValue, [CallerMemberName] string callerMemberName = "")
        {
            List<string> errors;
            // The list is reused and cleared on each call, so only the latest validation's
            // messages remain.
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
                newValue = 0;
                RaiseErrorsChanged(callerMemberName);
                return true;
            }

            // A parse failure returns without raising ErrorsChanged; the list cleared above stays
            // empty.
            if (!Int16.TryParse(newValueString, out newValue))
            {
                Console.WriteLine("parse error");
                return false;
            }
            else
            {
                _errors[callerMemberName] = errors;

                // Messages are added only on the empty-input path, which has already returned, so
                // this branch ends by raising ErrorsChanged and returning true.
                if (errors.Count > 0)
                {
                    RaiseErrorsChanged(callerMemberName);
                    return false;
                }
                RaiseErrorsChanged(callerMemberName);
                return true;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public void RaiseErrorsChanged(string propertyName)
        {
            // The model's hint is updated before listeners are notified, so it matches HasErrors
            // when they react.
            _model.HasErrorHint = HasErrors;

            var handler = ErrorsChanged;
            if (handler != null)
                handler(this, new DataErrorsChangedEventArgs(propertyName));
        }



        #endregion

    }
}
