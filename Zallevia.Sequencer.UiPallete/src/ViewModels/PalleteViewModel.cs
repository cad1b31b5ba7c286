/*
 * Binds the pallet settings of the selected project to text fields. Each string property keeps the
 * user's raw text, parses it, and on success writes the number into the shared Pallete model.
 * Project selection arrives as a SelectedProjectChangedEvent through the event aggregator;
 * RecreateViewModel then fetches or creates the Pallete argument, hands it to
 * PalleteTableViewModel and refills every text field. Validation results are stored per property
 * name in _errors and exposed through INotifyDataErrorInfo, and ErrorsChanged tells the view to
 * query them again. When input fails to parse, the text is replaced by the model's current value.
 */
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiPallete.Views;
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
    public class PalleteViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Receives the pallet of a newly selected project through Update.
        /// </summary>
        public PalleteTableElementViewModel PalleteTableViewModel { get; set; }

        /// <summary>
        /// Keyed by the property names Row, DeltaX and so on, because the validators pick up the
        /// calling setter's name through CallerMemberName.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        private IEventAggregator _eventAggregator;
        private IProjectService _projectService;

        private Project _selectedProject;
        private ResourceTable _selectedProjectResourceTable;
        private ResourceType _resourceType;

        /// <summary>
        /// These texts can differ from the model values. After an empty entry, for example, the
        /// text is "" while the model holds 0.
        /// </summary>
        private String _rowString;
        private String _columnString;
        private String _deltaXString;
        private String _deltaYString;
        private String _axisXString;
        private String _axisYString;
        private String _axisZString;
        private String _velString;
        private String _accString;
        private String _decString;
        private String _clearZString;
        private String _radiusString;

        /// <summary>
        /// The same instance that PalleteTableViewModel holds, so setter writes show up in the
        /// table model too. It stays null until the first non-null project arrives, so the setters
        /// depend on a project having been selected.
        /// </summary>
        private Pallete pal;

        public PalleteViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            this._eventAggregator = eventAggregator;
            this._projectService = projectService;
            PalleteTableViewModel = new PalleteTableElementViewModel();
            // Prism's default subscription holds the handler by a weak reference and runs it on
            // the publisher's thread.
            this._eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(this.SelectedProjectChangedHandler);
        }

        public String Row
        {
            get => this._rowString;
            // The raw text is stored first, so the getter returns what was typed while validation
            // runs.
            set
            {
                this._rowString = value;
                if (ValidateShortValue(value, out short newValue))
                {
                    // Only Row and Column skip unchanged values; retyping the same number raises
                    // no PropertyChanged.
                    if (pal.Row == newValue) return;
                    pal.Row = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    // Re-validating the model's value under the name Row clears the error list and
                    // raises ErrorsChanged. Example: with Row 4, typing "abc" fails to parse, this
                    // call passes "4", and the text is reset to "4".
                    ValidateShortValue(pal.Row.ToString(), out short backupValue);
                    this._rowString = pal.Row.ToString();
                    // Notifies so the binding shows the restored text instead of the rejected
                    // input.
                    OnPropertyChanged();
                }
            }
        }
        public String Column
        {
            get => this._columnString;
            set
            {
                this._columnString = value;
                if (ValidateShortValue(value, out short newValue))
                {
                    // Out-of-range input such as "40000" fails short.TryParse and takes the
                    // restore branch below.
                    if (pal.Column == newValue) return;
                    pal.Column = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateShortValue(pal.Column.ToString(), out short backupValue);
                    this._columnString = pal.Column.ToString();
                    OnPropertyChanged();
                }
            }
        }
        public String DeltaX
        {
            get => this._deltaXString;
            set
            {
                // "3." is accepted as 3 while the text stays "3.", so typing can continue. "1.2.3"
                // is rejected, and with DeltaX 2.5 the text returns to "2.5".
                this._deltaXString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.DeltaX = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.DeltaX.ToString(), out double backupValue);
                    // The restored text uses the same culture as RecreateViewModel, so both
                    // produce the same format.
                    this._deltaXString = pal.DeltaX.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        public String DeltaY
        {
            get => this._deltaYString;
            set
            {
                this._deltaYString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.DeltaY = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.DeltaY.ToString(), out double backupValue);
                    this._deltaYString = pal.DeltaY.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// AxisX, AxisY and AxisZ write pal.X, pal.Y and pal.Z; the bound names differ from the
        /// model names.
        /// </summary>
        public String AxisX
        {
            get => this._axisXString;
            set
            {
                this._axisXString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.X = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.X.ToString(), out double backupValue);
                    this._axisXString = pal.X.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        public String AxisY
        {
            get => this._axisYString;
            set
            {
                this._axisYString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.Y = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.Y.ToString(), out double backupValue);
                    this._axisYString = pal.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        public String AxisZ
        {
            get => this._axisZString;
            set
            {
                this._axisZString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.Z = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.Z.ToString(), out double backupValue);
                    this._axisZString = pal.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Velocity, Acceleration and Deceleration write pal.Vel, pal.Acc and pal.Dec.
        /// </summary>
        public String Velocity
        {
            get => this._velString;
            set
            {
                this._velString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.Vel = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.Vel.ToString(), out double backupValue);
                    this._velString = pal.Vel.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        public String Acceleration
        {
            get => this._accString;
            set
            {
                this._accString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.Acc = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.Acc.ToString(), out double backupValue);
                    this._accString = pal.Acc.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        public String Deceleration
        {
            get => this._decString;
            set
            {
                this._decString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.Dec = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.Dec.ToString(), out double backupValue);
                    this._decString = pal.Dec.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        public String Z_Clearance
        {
            get => this._clearZString;
            set
            {
                this._clearZString = value;
                // An empty entry writes 0 to ZClearance and leaves the "Empty Input." error
                // showing until valid text is entered.
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.ZClearance = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.ZClearance.ToString(), out double backupValue);
                    this._clearZString = pal.ZClearance.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Radius writes pal.R.
        /// </summary>
        public String Radius
        {
            get => this._radiusString;
            set
            {
                this._radiusString = value;
                if (ValidateDoubleValue(value, out double newValue))
                {
                    pal.R = newValue;
                    OnPropertyChanged();
                }
                else
                {
                    ValidateDoubleValue(pal.R.ToString(), out double backupValue);
                    this._radiusString = pal.R.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged();
                }
            }
        }

        private void SelectedProjectChangedHandler(Project project)
        {
            // Every published selection rebuilds the shown values, even when the same project is
            // sent again.
            RecreateViewModel(project);
        }

        /// <summary>
        /// Shows the first "Pallete" argument of the project's resource table, adding one when the
        /// project has none. A cleared selection (null) keeps the shown pallet.
        /// </summary>
        private void RecreateViewModel(Project selectedProject)
        {
            if (selectedProject == null) return;
            this._selectedProject = selectedProject;
            this._selectedProjectResourceTable = this._selectedProject.ResourceTable;
            this._selectedProjectResourceTable.GetArgumentList("Pallete", out _resourceType);

            IArgumentType arg = _resourceType.ArgumentList.FirstOrDefault();
            if (arg == null)
            {
                // The new argument is used right away, so a project without a pallet gets one as
                // soon as it is selected.
                _resourceType.AddArgument(out arg);
            }
            // The explicit cast throws InvalidCastException if the argument is not a Pallete.
            this.pal = (Pallete)arg;
            // Handing over the instance before the texts are filled keeps the table and the fields
            // on the same object.
            PalleteTableViewModel.Update(this.pal);

            // The texts are formatted as the setters restore them.
            this._rowString = pal.Row.ToString();
            // The backing fields are written directly, so no setter runs and no validation or
            // model write happens while loading.
            this._columnString = pal.Column.ToString();
            this._deltaXString = pal.DeltaX.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._deltaYString = pal.DeltaY.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._axisXString = pal.X.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._axisYString = pal.Y.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._axisZString = pal.Z.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._velString = pal.Vel.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._accString = pal.Acc.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._decString = pal.Dec.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._clearZString = pal.ZClearance.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            this._radiusString = pal.R.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
            // An empty property name tells WPF that all properties changed, so every field
            // re-reads its text in one step.
            OnPropertyChanged(string.Empty);
        }

        #region INotifyDataErrorInfo implementation
        public IEnumerable GetErrors(string propertyName)
        {
            // Properties that were never validated have no entry and yield null, meaning no
            // errors.
            this._errors.TryGetValue(propertyName, out List<string> errorsForName);
            return errorsForName;
        }

        /// <summary>
        /// Entries are cleared rather than removed, so only a non-empty list, which the "Empty
        /// Input." case creates, makes this true.
        /// </summary>
        public bool HasErrors => this._errors.Values.FirstOrDefault(l => l.Count > 0) != null;

        /// <summary>
        /// Returns true for empty text with 0 as the value and an "Empty Input." error. It returns
        /// false for more than one dot or unparsable text, in which case the setter restores the
        /// model value.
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

            // Splitting on '.' counts the dots: one dot gives two pieces, and two dots give three,
            // which is rejected before parsing.
            string[] words = newValueString.Split('.');
            if (words.Length > 2)
            {
                newValueString = words[0] + "." + words[1];
                newValue = 0;
                return false;
            }

            if (newValueString.EndsWith("."))
            {
                // Appending "0" turns "12." into "12.0", so a number half-typed with a trailing
                // dot still parses to 12.
                parsesuccess = double.TryParse(newValueString + "0", NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }
            else
            {
                // NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding
                // white space, but not thousands separators, so "1,000" fails.
                parsesuccess = double.TryParse(newValueString, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"), out newValue);
            }

            // No ErrorsChanged is raised here; the setter's restore call revalidates the model
            // value and raises it for this property.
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

            // Raised on success too, so a message left from an earlier empty entry disappears from
            // the view.
            RaiseErrorsChanged(callerMemberName);
            return true;
        }
        
        /// <summary>
        /// Integer counterpart used by Row and Column. Null or empty text records "Empty Input."
        /// and returns true with 0, and other text must fit short's range.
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

            // short.TryParse uses the current culture and integer style, so "5.0" fails and takes
            // the restore path.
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
            // The local copy keeps the null check and the call on the same delegate, even if
            // subscribers change in between.
            var handler = ErrorsChanged;

            if (handler == null) return;

            var lookup = new DataErrorsChangedEventArgs(propertyName);
            handler(this, lookup);
        }
        #endregion
    }
}
