using System.ComponentModel;
using System.Windows;
using Zallevia.CustomWindow;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiDialogUpload.ViewModels
{
    public class UploadDialogViewModel : BindableBase
    {
        /// <summary>
        /// Backer for uploadDialogStep
        /// </summary>
        private UploadDialogStep _uploadDialogStep;

        /// <summary>
        /// Internal handle to the upload settings
        /// </summary>
        private UploadSettingsStore _uploadSettingsStore;

        /// <summary>
        /// Internal handle to upload handler
        /// </summary>
        private UploadHandler _uploadHandler;

        /// <summary>
        /// Handles the on load of the dialog
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> InitCommand { get; set; }

        /// <summary>
        /// Handles Cancel button
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> CancelCommand { get; set; }

        /// <summary>
        /// Handles the Yes button
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> YesCommand { get; set; }

        /// <summary>
        /// Handles the No button
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> NoCommand { get; set; }

        /// <summary>
        /// Handles the Finish button
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> FinishCommand { get; set; }

        /// <summary>
        /// Step of the upload dialog
        /// </summary>
        public UploadDialogStep UploadDialogStep
        {
            get { return _uploadDialogStep; }
            set
            {
                // Every step change refreshes the step visibility flags and all button states.
                SetProperty(ref _uploadDialogStep, value);
                AdjustVisibility();
            }
        }

        /// <summary>
        /// ViewModel for the selection of projects dialog
        /// </summary>
        public UploadDialogSelectionViewModel UploadSelectionViewModel { get; set; }

        /// <summary>
        /// ViewModel for the project override confirmation dialog
        /// </summary>
        public OverrideConfirmationViewModel OverrideConfirmationViewModel { get; set; }

        /// <summary>
        /// True if dialog is shown in UploadDialogStep.Selection
        /// </summary>
        public bool StepSelectionVisible
        {
            get { return _uploadDialogStep == UploadDialogStep.Selection; }
        }

        /// <summary>
        /// True if dialog is shown in UploadDialogStep.OverrideConfirmation
        /// </summary>
        public bool StepOverrideConfirmationVisible
        {
            get { return _uploadDialogStep == UploadDialogStep.OverrideConfirmation; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModelSelection"></param>
        /// <param name="overrideConfirmationViewModel"></param>
        /// <param name="uploadSettingsStore"></param>
        /// <param name="uploadHandler"></param>
        public UploadDialogViewModel(UploadDialogSelectionViewModel viewModelSelection,
                                        OverrideConfirmationViewModel overrideConfirmationViewModel,
                                        UploadSettingsStore uploadSettingsStore,
                                        UploadHandler uploadHandler)
        {
            _uploadHandler = uploadHandler;
            _uploadSettingsStore = uploadSettingsStore;
            UploadSelectionViewModel = viewModelSelection;
            // Selection changes must reach FinishCommand, whose enabled state depends on the
            // selection view model.
            UploadSelectionViewModel.PropertyChanged += UploadSelectionViewModelOnPropertyChanged;
            OverrideConfirmationViewModel = overrideConfirmationViewModel;

            InitCommand = new DelegateCommand<ZalleviaMainWindow>(InitCommandExecute);
            CancelCommand = new DelegateCommand<ZalleviaMainWindow>(CancelCommandExecute, CancelCommandCanExecute);
            YesCommand = new DelegateCommand<ZalleviaMainWindow>(YesCommandExecute, YesCommandCanExecute);
            NoCommand = new DelegateCommand<ZalleviaMainWindow>(NoCommandExecute, NoCommandCanExecute);
            FinishCommand = new DelegateCommand<ZalleviaMainWindow>(FinishCommandExecute, FinishCommandCanExecute);
        }

        /// <summary>
        /// Adjusts the visibility of buttons and dialogs
        /// </summary>
        private void AdjustVisibility()
        {
            OnPropertyChanged("StepSelectionVisible");
            OnPropertyChanged("StepOverrideConfirmationVisible");

            // Cancel, Yes, No and Finish all depend on the step, so each is re-queried.
            CancelCommand.RaiseCanExecuteChanged();
            YesCommand.RaiseCanExecuteChanged();
            NoCommand.RaiseCanExecuteChanged();
            FinishCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handles the cancel button
        /// </summary>
        private void CancelCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            dialogWindow.Close();
        }

        /// <summary>
        /// Cancel button is only visible in step Selection
        /// </summary>
        private bool CancelCommandCanExecute(ZalleviaMainWindow dialogWindow)
        {
            return UploadDialogStep == UploadDialogStep.Selection;
        }

        /// <summary>
        /// Handels the yes button
        /// </summary>
        private void YesCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            // Yes keeps the current project for overwriting; after the last confirmation the
            // upload starts and the dialog closes.
            if (UploadDialogStep == UploadDialogStep.OverrideConfirmation)
            {
                if (!OverrideConfirmationViewModel.HasNext())
                {
                    // UploadSelection starts background work and returns at once, so the dialog
                    // closes while the progress dialog stays open.
                    _uploadHandler.UploadSelection(_uploadSettingsStore);
                    dialogWindow.Close();
                }
                else
                {
                    OverrideConfirmationViewModel.InitNext();
                }
            }
        }

        /// <summary>
        /// Yes button is only visible in step OverrideConfirmation
        /// </summary>
        private bool YesCommandCanExecute(ZalleviaMainWindow dialogWindow)
        {
            return UploadDialogStep == UploadDialogStep.OverrideConfirmation;
        }

        /// <summary>
        /// Handels the no button
        /// </summary>
        private void NoCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            if (UploadDialogStep == UploadDialogStep.OverrideConfirmation)
            {
                // Marked as skipped before looking ahead, so the upload leaves this project out.
                OverrideConfirmationViewModel.RemoveCurrentFromSelection();


                if (!OverrideConfirmationViewModel.HasNext())
                {
                    _uploadHandler.UploadSelection(_uploadSettingsStore);
                    dialogWindow.Close();
                }
                else
                {
                    OverrideConfirmationViewModel.InitNext();
                }
            }
        }

        /// <summary>
        /// No button is only visible in step OverrideConfirmation
        /// </summary>
        private bool NoCommandCanExecute(ZalleviaMainWindow dialogWindow)
        {
            return UploadDialogStep == UploadDialogStep.OverrideConfirmation;
        }

        /// <summary>
        /// Handles the finish button
        /// </summary>
        private void FinishCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            if (UploadDialogStep == UploadDialogStep.Selection)
            {
                // Persist must run first: the confirmation search and the upload both read the
                // store it fills.
                UploadSelectionViewModel.Persist();

                // Restarts the search at the first selected project before checking for
                // overwrites.
                OverrideConfirmationViewModel.InitViewModel();
                if (OverrideConfirmationViewModel.HasNext())
                {
                    // Setting the step first shows the confirmation view and enables Yes and No;
                    // InitNext then fills its header.
                    UploadDialogStep = UploadDialogStep.OverrideConfirmation;
                    OverrideConfirmationViewModel.InitNext();
                }
                else
                {
                    // No selected project exists on the device, so the upload starts without
                    // asking.
                    _uploadHandler.UploadSelection(_uploadSettingsStore);
                    dialogWindow.Close();
                }
            }
        }

        /// <summary>
        /// finish button is only visible in step Selection and if at least one element is selects
        /// </summary>
        private bool FinishCommandCanExecute(ZalleviaMainWindow dialogWindow)
        {
            // Requires a selection with no name errors; refreshed through
            // UploadSelectionViewModelOnPropertyChanged.
            return UploadDialogStep == UploadDialogStep.Selection && UploadSelectionViewModel.AllNamesValid && UploadSelectionViewModel.HasSelected;
        }

        /// <summary>
        /// Initializes the viewmodel
        /// </summary>
        private void InitCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            // On failure the selection view model has already shown its message.
            if (!UploadSelectionViewModel.InitViewModel(_uploadHandler))
            {
               // Closing is queued on the dispatcher instead of done inline, so it runs after this
               // command returns; without an application nothing closes.
               Application.Current?.Dispatcher.InvokeAsync(() =>
                {
                    dialogWindow.Close();
                });
               return;
            }

            // The step setter raises the button refresh, enabling Cancel and Finish as the
            // selection allows.
            UploadDialogStep = UploadDialogStep.Selection;
        }

        /// <summary>
        /// Adjusts finish button visibility
        /// </summary>
        private void UploadSelectionViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only these two properties affect Finish; other changes are ignored.
            if (propertyChangedEventArgs.PropertyName == "AllNamesValid" ||
                propertyChangedEventArgs.PropertyName == "HasSelected")
            {
                FinishCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
