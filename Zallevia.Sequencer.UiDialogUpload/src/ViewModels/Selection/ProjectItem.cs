using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism;
using System.IO;

namespace Zallevia.Sequencer.UiDialogUpload.ViewModels.Selection
{
    /// <summary>
    /// Wraps one ProjectUploadInfo as a row. It holds the selection flag, the target name, the
    /// choice between a new project and overwriting one, and name validation.
    /// </summary>
    public class ProjectItem : BindableBase, INotifyDataErrorInfo
    {
        private string _name;
        private bool? _selected= false;
        private int _selectedProjectIndex;
        private ObservableCollection<string> _existingProjectNames;
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        private ProjectUploadInfo _model;

        public ProjectUploadInfo Model
        {
            get => _model;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        public bool IsProject
        {
            get
            {
                return true;
            }
        }

        public bool? IsSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value);
            }
        }

        public ObservableCollection<string> ExistingProjects
        {
            get => _existingProjectNames;
        }

        public int SelectedProjectIndex
        {
            get => _selectedProjectIndex;
            set
            {
                SetProperty(ref _selectedProjectIndex, value);
                // The value must be a valid index into ExistingProjects; -1 or anything past the
                // end throws.
                SelectedProjectName = ExistingProjects[value];
                // Runs after the name is set, because index 0 then replaces it with Name.
                AdjustIsNewProjectSelected();
            }
        }

        public string SelectedProjectName
        {
            get => _model.UploadName;
            set
            {
                // The chosen name is stored only on the model; this class keeps no separate copy.
                _model.UploadName = value;
                ValidateProjectName(value);
                OnPropertyChanged(nameof(SelectedProjectName));
            }
        }

        public bool IsNewProjectSelected
        {
            // There is no backing field; this is always the inverse of the model's IsOverriding.
            get => !_model.IsOverriding;
            set
            {
                _model.IsOverriding = !value;
                OnPropertyChanged(nameof(IsNewProjectSelected));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectItem"/> class.
        /// </summary>
        /// <param name="existingProjects"></param>
        /// <param name="item"></param>
        public ProjectItem(ProjectUploadInfo item, List<string> existingProjects, string name)
        {
            _existingProjectNames = new ObservableCollection<string>();
            // Index 0 is the "new project" entry. AdjustIsNewProjectSelected treats index 0 as new
            // and every other index as an overwrite.
            _existingProjectNames.Add("* New");

            _existingProjectNames.AddRange(existingProjects);

            _model = item;
            Name = name;
            // The setter writes to _model, so _model must be assigned first.
            SelectedProjectName = name;

            IsNewProjectSelected = true;
            // When a local project already has this name, it is preselected, which switches the
            // row to overwrite. A name equal to the index 0 entry resolves to index 0 and stays
            // new.
            if (_existingProjectNames.Contains(name))
            {
                SelectedProjectIndex = _existingProjectNames.IndexOf(name);
            }
        }

        /// <summary>
        /// Adjusts <see cref="IsNewProjectSelected"/> based on the user input.
        /// </summary>
        private void AdjustIsNewProjectSelected()
        {
            if (_selectedProjectIndex == 0)
            {
                SelectedProjectName = Name;
                IsNewProjectSelected = true;
            }
            else
            {
                IsNewProjectSelected = false;
            }
        }

        /// <summary>
        /// Gets the validation errors for a specified property or for the entire entity.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve validation errors for.</param>
        /// <returns>The validation errors for the property or entity.</returns>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // Returns null when this property has never been validated.
            if (_errors.TryGetValue(propertyName, out List<string> item))
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Gets a value that indicates whether the entity has validation errors.
        /// </summary>
        public bool HasErrors => _errors.Values.FirstOrDefault(l => l.Count > 0) != null;

        /// <summary>
        /// Validates that no unallowed chars are used in the project name.
        /// </summary>
        /// <param name="newValue"></param>
        private bool ValidateProjectName(string newValue)
        {
            if (!_errors.TryGetValue(nameof(SelectedProjectName), out List<string> errors))
            {
                errors = new List<string>();
            }
            else
            {
                // The list is reused and cleared, so messages from an earlier value do not pile
                // up.
                errors.Clear();
            }

            // newValue must not be null. Spaces and tabs are removed only for this check, so "
            // \t" counts as empty.
            if (string.IsNullOrEmpty(newValue.Replace(" ", "").Replace("\t", "")))
            {
                errors.Add("Cannot be empty.");
            }
            else
            {
                if (!IsNameValid(newValue))
                {
                    errors.Add("Invalid characters.");
                }
            }

            _errors[nameof(SelectedProjectName)] = errors;
            if (errors.Count > 0)
            {
                RaiseErrorsChanged(nameof(SelectedProjectName));
                return false;
            }
            // Raised on success as well, so the UI drops messages it showed earlier.
            RaiseErrorsChanged(nameof(SelectedProjectName));
            return true;
        }

        /// <summary>
        /// Occurs when the validation errors have changed.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Notifies the UI that the validation errors of a property have changed.
        /// </summary>
        public void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Checks if the new name is a valid file name.
        /// </summary>
        /// <param name="name">Name to check</param>
        /// <returns>If true the new name is valid.</returns>
        private bool IsNameValid(string name)
        {
            // The set of characters comes from the platform's file-name rules, not from a fixed
            // list.
            char[] invalidChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < invalidChars.Length; i++)
            {
                if (name.Contains(invalidChars[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
