/*
 * Holds the Pallete shown in the pallet table and repeats the text validation of PalleteViewModel.
 * Update swaps in a new model and tells bindings that Model changed. The two validators record
 * per-name error lists in _errors, which GetErrors, HasErrors and ErrorsChanged expose through
 * INotifyDataErrorInfo.
 */
using Zallevia.Sequencer.Entities.Logic.Type;

using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Zallevia.Sequencer.UiPallete.ViewModels
{
    public class PalleteTableElementViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Set only through Update; it is null until the first call.
        /// </summary>
        private Pallete _model;
        public Pallete Model => this._model;

        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public PalleteTableElementViewModel()
        {
        }

        public void Update(Pallete model)
        {
            _model = model;
            // Raised on every call, even when the same instance is passed again, so bindings
            // always re-read Model.
            OnPropertyChanged(() => Model);
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // A name that was never validated has no entry, so null is returned, which WPF reads
            // as no errors.
            this._errors.TryGetValue(propertyName, out List<string> errorsForName);
            return errorsForName;
        }

        /// <summary>
        /// Lists are cleared, not removed, so a name whose last check passed still has an entry but
        /// counts as error-free.
        /// </summary>
        public bool HasErrors => this._errors.Values.FirstOrDefault(l => l.Count > 0) != null;

        /// <summary>
        /// CallerMemberName keys the errors by the calling property. Empty text records "Empty
        /// Input." but returns true with 0, so the caller still stores 0 while the view shows the
        /// error.
        /// </summary>
        bool ValidateDoubleValue(string newValueString, out double newValue, [CallerMemberName]string callerMemberName = "")
        {
            if (!this._errors.TryGetValue(callerMemberName, out List<string> errorMessages))
            {
                errorMessages = new List<string>();
                this._errors[callerMemberName] = errorMessages;
            }
            else
            {
                errorMessages.Clear();
            }

            if (newValueString == "")
            {
                errorMessages.Add("Empty Input.");
                newValue = 0;
                return true;
            }

            bool parsesuccess;

            // "1.2.3" splits into three pieces and is rejected with newValue 0. No ErrorsChanged
            // is raised here, and the list stays cleared.
            string[] words = newValueString.Split('.');
            if (words.Length > 2)
            {
                newValueString = words[0] + "." + words[1];
                newValue = 0;
                return false;
            }

            // A trailing dot is completed before parsing, so "3." becomes "3.0" and yields 3.
            if (newValueString.EndsWith("."))
            {
                parsesuccess = double.TryParse(newValueString + "0", NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            else
            {
                parsesuccess = double.TryParse(newValueString, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }

            // Failure returns with the list already cleared and no ErrorsChanged raised.
            if (!parsesuccess)
            {
                Console.WriteLine("parse error");
                return false;
            }

            this._errors[callerMemberName] = errorMessages; // Trigger error creation in dictionary.

            if (errorMessages.Count > 0)
            {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }

            // Raised on success as well, so the view re-queries and drops an earlier "Empty
            // Input." message.
            RaiseErrorsChanged(callerMemberName);
            return true;
        }

        /// <summary>
        /// Same flow as the double validator, but with no dot handling. short.TryParse takes
        /// integers from -32768 to 32767, so "70000" or "1.5" fails.
        /// </summary>
        bool ValidateShortValue(string newValueString, out short newValue, [CallerMemberName]string callerMemberName = "")
        {
            if (!this._errors.TryGetValue(callerMemberName, out List<string> errorMessages))
            {
                errorMessages = new List<string>();
                this._errors[callerMemberName] = errorMessages;
            }
            else
            {
                errorMessages.Clear();
            }

            if (string.IsNullOrEmpty(newValueString))
            {
                errorMessages.Add("Empty Input.");
                newValue = 0;
                return true;
            }

            if (!short.TryParse(newValueString, out newValue))
            {
                Console.WriteLine("parse error");
                return false;
            }

            this._errors[callerMemberName] = errorMessages; // Trigger error creation in dictionary.

            if (errorMessages.Count > 0)
            {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }

            RaiseErrorsChanged(callerMemberName);
            return true;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public void RaiseErrorsChanged(string propertyName)
        {
            // The local copy means a handler removed after the null check is still called once,
            // and no null invoke can occur.
            var handler = ErrorsChanged;

            if (handler == null) return;

            var lookup = new DataErrorsChangedEventArgs(propertyName);
            handler(this, lookup);
        }
    }
}
