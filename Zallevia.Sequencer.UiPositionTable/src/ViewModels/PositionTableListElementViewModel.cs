/*
 * Edits one position record as text for a table row. Each numeric setter stores the typed string
 * first and then passes it through ValidateDoubleValue. A valid value is written to the wrapped
 * Position; invalid text reverts the string to the model's value. Results are kept per property
 * and published through INotifyDataErrorInfo, and each ErrorsChanged notification also copies
 * HasErrors into the model's HasErrorHint. Update rereads all strings after the model was changed
 * elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Zallevia.Sequencer.Entities.Logic.Type;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiPositionTable.ViewModels
{
    /// <summary>
    /// Wraps one Position. It keeps the raw text of each numeric field, so intermediate input such
    /// as "1." or "-" stays in the box while the model holds the last valid double. Errors are kept
    /// per property name for INotifyDataErrorInfo.
    /// </summary>
    public class PositionTableListElementViewModel : BindableBase, INotifyDataErrorInfo
    {
        private int _displayIndex;
        private Position _model;

        private string _positionXString;
        private string _positionYString;
        private string _positionZString;
        private string _velocityString;
        private string _accelerationString;
        private string _decelerationString;
        /// <summary>
        /// Keyed by the property name that CallerMemberName supplies to ValidateDoubleValue, with
        /// one message list per property that is cleared at the start of each validation.
        /// </summary>
        private Dictionary<String, List<String>> _errors = new Dictionary<String, List<String>>();

        public PositionTableListElementViewModel(Position model)
        {
            _model = model;

            // The display strings start from the model values and use the same culture that
            // ValidateDoubleValue parses with.
            _positionXString = _model.X.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _positionYString = _model.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _positionZString = _model.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _velocityString = _model.Vel.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _accelerationString = _model.Acc.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _decelerationString = _model.Dec.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
        }

        public Position Model => _model;

        public int Index => _model.Index;

        /// <summary>
        /// Blank or whitespace-only names are dropped and the model keeps its name. An unchanged
        /// name raises no notification.
        /// </summary>
        public string Name
        {
            get => _model.Name;
            set
            {
                if (string.IsNullOrWhiteSpace(value)) return;
                if (_model.Name == value) return;
                _model.Name = value;
                OnPropertyChanged();
            }
        }

        public String PositionX
        {
            get => _positionXString;
            set
            {
                // The raw text is stored before validation so that partial input stays visible.
                // "1." parses as 1.0, and if X is already 1 the setter returns without notifying,
                // so "1." stays in the box.
                _positionXString = value;

                // A valid result includes empty input, which yields 0 and records "Empty Input.".
                // Clearing the box therefore sets X to 0 and marks the row as having errors.
                if (ValidateDoubleValue(value, out double newPositionX))
                {
                    if (_model.X.Equals(newPositionX)) return;
                    _model.X = newPositionX;
                    OnPropertyChanged();
                }
                else
                {
                    // Rejected text is handled here. Rerunning the check on the stored value
                    // clears the PositionX error list. The text is then reset and the notification
                    // makes the box show the model value again. For example, "1.2.3" brings back
                    // the previous X.
                    ValidateDoubleValue(_model.X.ToString(), out _);
                    _positionXString =  _model.X.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Uses the same steps as PositionX, applied to Y.
        /// </summary>
        public String PositionY
        {
            get => _positionYString;
            set
            {
                _positionYString = value;

                if (ValidateDoubleValue(value, out double newPositionY))
                {
                    if (_model.Y.Equals(newPositionY)) return;
                    _model.Y = newPositionY;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(_model.Y.ToString(), out _);
                    _positionYString = _model.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Uses the same steps as PositionX, applied to Z.
        /// </summary>
        public String PositionZ
        {
            get => _positionZString;
            set
            {
                _positionZString = value;

                if (ValidateDoubleValue(value, out double newPositionZ))
                {
                    if (_model.Z.Equals(newPositionZ)) return;
                    _model.Z = newPositionZ;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(_model.Z.ToString(), out _);
                    _positionZString = _model.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }

        public String Velocity{
            get => _velocityString;
            set
            {
                _velocityString = value;

                // Negative numbers fail the >= 0 check and are reverted like unparsable text, so
                // "-3" brings back the previous velocity. A lone "-" counts as empty input and
                // sets the velocity to 0.
                if (ValidateDoubleValue(value, out double newValue) && newValue >= 0)
                {
                    if (_model.Vel.Equals(newValue)) return;
                    _model.Vel = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(_model.Vel.ToString(), out _);
                    _velocityString = _model.Vel.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }

        public String Acceleration{
            get => _accelerationString;
            set
            {
                _accelerationString = value;

                // Uses the same non-negative rule as Velocity, applied to Acc.
                if (ValidateDoubleValue(value, out double newValue) && newValue >= 0)
                {
                    if (_model.Acc.Equals(newValue)) return;
                    _model.Acc = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(_model.Acc.ToString(), out _);
                    _accelerationString = _model.Acc.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }

        public String Deceleration{
            get => _decelerationString;
            set
            {
                _decelerationString = value;

                // A lone "-" is only validated, which records "Empty Input.". The model and the
                // text stay unchanged, so the user can go on typing digits.
                if (_decelerationString == "-")
                {
                    ValidateDoubleValue(_decelerationString, out _);
                }
                else
                {
                    // Any other input is forced negative: "5" becomes "-5" and sets Dec to -5. "0"
                    // is left alone, and text that already holds a minus gets no second one. Empty
                    // text becomes "-", which validates as 0, so clearing the box sets Dec to 0.
                    if (_decelerationString != "0")
                    {
                        if (!_decelerationString.Contains("-")) _decelerationString = "-" + _decelerationString;
                    }

                    // Text that still parses to a positive number fails the <= 0 check and reverts
                    // to the model's Dec. An example is "1e-5", whose minus sits in the exponent.
                    if (ValidateDoubleValue(_decelerationString, out double newValue) && newValue <= 0)
                    {
                        if (_model.Dec.Equals(newValue)) return;
                        _model.Dec = newValue;
                        OnPropertyChanged();
                    }
                    else
                    {
                        ValidateDoubleValue(_model.Dec.ToString(), out _);
                        _decelerationString = _model.Dec.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                        OnPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Discards any pending raw text, rereads every field from the model, and then notifies
        /// each bound property by name. This is needed whenever code changes the Position directly
        /// instead of going through these setters.
        /// </summary>
        public void Update()
        {
            _positionXString = _model.X.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _positionYString = _model.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _positionZString = _model.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _velocityString = _model.Vel.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _accelerationString = _model.Acc.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            _decelerationString = _model.Dec.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            
            OnPropertyChanged("Name");
            OnPropertyChanged("PositionX");
            OnPropertyChanged("PositionY");
            OnPropertyChanged("PositionZ");
            OnPropertyChanged("Velocity");
            OnPropertyChanged("Acceleration");
            OnPropertyChanged("Deceleration");
        }

        /// <summary>
        /// Returns null for a property that has never been validated. Otherwise it returns that
        /// property's current list, which may be empty.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            _errors.TryGetValue(propertyName, out var errorsForName);
            return errorsForName;
        }

        /// <summary>
        /// True when any property's list holds at least one message. "Empty Input." entries count
        /// too, so an empty or "-" field marks the row as having errors.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if (_errors.Values.FirstOrDefault(l => l.Count > 0) != null)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Parses text into a double and records messages under the calling property's name.
        /// Returning true means the caller may use newValue. Empty text and a lone "-" return true
        /// with 0 while also recording "Empty Input.". The property's list is cleared first, so
        /// each call replaces earlier messages.
        /// </summary>
        private bool ValidateDoubleValue(String newValueString, out double newValue, [CallerMemberName] String callerMemberName = "")
        {
            List<String> errorsForName;
            if (!_errors.TryGetValue(callerMemberName, out errorsForName))
            {
                errorsForName = new List<string>();
                _errors[callerMemberName] = errorsForName;
            }
            else
            {
                errorsForName.Clear();
            }

            if (newValueString == "")
            {
                errorsForName.Add("Empty Input.");
                newValue = 0;
                RaiseErrorsChanged(callerMemberName);
                return true;
            }

            bool success;

            // Splitting on '.' catches more than one decimal point: "1.2.3" gives three parts and
            // is rejected without raising ErrorsChanged. A trailing dot gets a 0 appended before
            // parsing, so "1." is read as 1.0.
            var strings = newValueString.Split('.');
            if (strings.Length > 2)
            {
                newValueString = strings[0] + "." + strings[1];
                newValue = 0;
                return false;
            }
            else if (newValueString.EndsWith(".")) success = double.TryParse(newValueString += 0, System.Globalization.NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            else success = double.TryParse(newValueString, System.Globalization.NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);

             // Any other unparsable text returns false with the list left empty, so the setter
             // reverts without showing a message.
             if (!success)
             {
                if (newValueString == "-") // Special case: Workaround for no intermediate state when deleting a "-", "" is valid use-case
                {
                    errorsForName.Add("Empty Input.");
                    newValue = 0;
                    RaiseErrorsChanged(callerMemberName);
                    return true;
                }

                Console.WriteLine("parse error");
                return false;
             }

            _errors[callerMemberName] = errorsForName;

            if (errorsForName.Count > 0)
            {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }

            RaiseErrorsChanged(callerMemberName);
            return true;
        }
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        // Notifies Binding to query for validation
        public void RaiseErrorsChanged(string propertyName)
        {
            // HasErrorHint is updated before the event, so the model already holds the new state
            // when the binding queries GetErrors.
            _model.HasErrorHint = HasErrors;

            if (ErrorsChanged != null)
            {
                DataErrorsChangedEventArgs args = new DataErrorsChangedEventArgs(propertyName);
                ErrorsChanged.Invoke(this, args);
            }
        }
    }
}
