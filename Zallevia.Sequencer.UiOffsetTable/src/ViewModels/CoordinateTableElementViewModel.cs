/*
 * Wraps one coordinate entry as three editable text fields for X, Y and Z, and keeps each field's
 * text apart from the number stored in the model. Update swaps in a model and rewrites all three
 * strings. Each setter runs the shared parser and either writes the parsed value to the model or,
 * on failure, restores the model's current value as text. Validation messages are kept per
 * property name and exposed through INotifyDataErrorInfo. Each ErrorsChanged raise also copies the
 * overall error state into the model's HasErrorHint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Language;
using Microsoft.Practices.Prism.Mvvm;


namespace Zallevia.Sequencer.UiOffsetTable.ViewModels
{
    public class CoordinateTableElementViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Error messages keyed by the calling property name, which CallerMemberName supplies in
        /// ValidateDoubleValue; each list is cleared at the start of every validation.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private CoordinateType _model;
     
        /// <summary>
        /// Holds the text as last typed or restored, which can differ from the model number. For
        /// example, "1.50" is kept while the model holds 1.5, because an equal value returns early
        /// without rewriting the string.
        /// </summary>
        private string _offsetXString;
        private string _offsetYString;
        private string _offsetZString;


        public CoordinateType Model => _model;

        public string CoordinateTypeName => LanguageRes.Offset;

        public string OffsetX
        {
            get { return _offsetXString; }
            set
            {
                _offsetXString = value;
                double newValue;
                if (ValidateDoubleValue(value, out newValue))
                {
                    if (_model.X.Equals(newValue)) return;
                    _model.X = newValue;
                    OnPropertyChanged(() => OffsetX);
                }
                else
                {
                    // Re-validating the model's own value clears this property's error list and
                    // raises ErrorsChanged. The text is then reset, and PropertyChanged makes the
                    // box show the last good value. For example, "1.2.3" splits into three pieces,
                    // is rejected and lands here.
                    ValidateDoubleValue(_model.X.ToString(CultureInfo.CreateSpecificCulture("en-EN")), out newValue);
                    _offsetXString = _model.X.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged(() => OffsetX);
                }

            }
        }

        public string OffsetY
        {
            get
            {
                return _offsetYString;
            }
            set
            {
                _offsetYString = value;
                double newValue;
                if (ValidateDoubleValue(value, out newValue))
                {
                    if (_model.Y.Equals(newValue)) return;
                    _model.Y = newValue;
                    OnPropertyChanged(() => OffsetY);
                }
                else
                {
                    ValidateDoubleValue(_model.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN")), out newValue);
                    _offsetYString = _model.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged(() => OffsetY);
                }
            }
        }
        public string OffsetZ
        {
            get
            {
                return _offsetZString;
            }
            set
            {
                _offsetZString = value;
                double newValue;
                if (ValidateDoubleValue(value, out newValue))
                {
                    if (_model.Z.Equals(newValue)) return;
                    _model.Z = newValue;
                    OnPropertyChanged(() => OffsetZ);
                }
                else
                {
                    //recover last good value
                    ValidateDoubleValue(_model.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN")), out newValue);
                    _offsetZString = _model.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged(() => OffsetZ);
                }
            }
        }


        /// <summary>
        /// Accepts null and then shows "0" in all three fields. The setters and RaiseErrorsChanged
        /// read _model, so they rely on a non-null model having been passed here first.
        /// </summary>
        public void Update(CoordinateType model)
        {
            _model = model;
            if (_model != null)
            {
                _offsetXString = _model.X.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                _offsetYString = _model.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                _offsetZString = _model.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            }
            else
            {
                _offsetXString = "0";
                _offsetYString = "0";
                _offsetZString = "0";
            }

            OnPropertyChanged(() => Model);
            OnPropertyChanged(() => OffsetX);
            OnPropertyChanged(() => OffsetY);
            OnPropertyChanged(() => OffsetZ);
        }

        /// <summary>
        /// Returns null rather than an empty list when the property has never been validated.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForName;
            _errors.TryGetValue(propertyName, out errorsForName);
            return errorsForName;
        }

        public bool HasErrors
        {
            get
            {
                // True when any property's list holds at least one message, so an "Empty Input."
                // on one axis flags the whole element.
                if (_errors.Values.FirstOrDefault(l => l.Count > 0) != null)
                    return true;

                return false;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
         

        public void RaiseErrorsChanged(string propertyName)
        {
            // Copied before the event fires so the model's hint already matches when listeners
            // react.
            _model.HasErrorHint = HasErrors;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns true when newValue should be written to the model. Empty text and a lone "-"
        /// count as 0 and still return true, but leave an "Empty Input." error. Text with more than
        /// one '.' is rejected before parsing. A trailing '.' gets "0" appended, so "2." parses as
        /// 2.
        /// </summary>
        private bool ValidateDoubleValue(string newValueString, out double newValue, [CallerMemberName] string callerMemberName = "")
        {
            List<string> errorsForName;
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
                errorsForName.Add($"Empty Input.");
                newValue = 0;
                RaiseErrorsChanged(callerMemberName);
                return true;
            }

            bool tryParseResult;

            string[] tempSplit;
            tempSplit = newValueString.Split('.');
            if (tempSplit.Length > 2)
            {
                newValueString = tempSplit[0] + "." + tempSplit[1];
                newValue = 0;
                return false;
            }

            if (newValueString.EndsWith("."))
            {
                tryParseResult = double.TryParse(newValueString + "0", NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            else
            {
                tryParseResult = double.TryParse(newValueString, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
     

            // A failed parse returns false without raising ErrorsChanged; the caller's recovery
            // call raises it instead.
            if (!tryParseResult)
            {
                if (newValueString == "-")
                {
                    errorsForName.Add($"Empty Input.");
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

    }
}
