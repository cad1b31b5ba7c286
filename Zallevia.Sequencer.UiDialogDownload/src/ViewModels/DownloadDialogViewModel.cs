using System.ComponentModel;
using System.IO;
using System.Windows;
using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    /// <summary>
    /// View model of the download dialog: selection of the plc's projects, destination folder and
    /// name clash handling, then the decision per clashing project.
    /// </summary>
    public class DownloadDialogViewModel : BindableBase
    {
        /// <summary>
        /// Backer for Step
        /// </summary>
        private DownloadDialogStep _step;

        /// <summary>
        /// Backer for DestinationPath
        /// </summary>
        private string _destinationPath;

        /// <summary>
        /// Internal handle to the download settings
        /// </summary>
        private DownloadSettingsStore _downloadSettingsStore;

        /// <summary>
        /// Internal handle to download handler
        /// </summary>
        private DownloadHandler _downloadHandler;

        /// <summary>
        /// Dialog service for the folder choice, owned by the dialog window
        /// </summary>
        private ZalleviaDialogService _dialogService;

        /// <summary>
        /// Handles the on load of the dialog
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> InitCommand { get; set; }

        /// <summary>
        /// Handles Cancel button
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> CancelCommand { get; set; }

        /// <summary>
        /// Handles the Next button
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> NextCommand { get; set; }

        /// <summary>
        /// Handles the Finish button
        /// </summary>
        public DelegateCommand<ZalleviaMainWindow> FinishCommand { get; set; }

        /// <summary>
        /// Handles the button to choose the destination folder
        /// </summary>
        public DelegateCommand BrowseCommand { get; set; }

        /// <summary>
        /// Step of the download dialog
        /// </summary>
        public DownloadDialogStep Step
        {
            get { return _step; }
            set
            {
                SetProperty(ref _step, value);
                AdjustVisibility();
            }
        }

        /// <summary>
        /// ViewModel for the selection of projects
        /// </summary>
        public DownloadDialogSelectionViewModel SelectionViewModel { get; set; }

        /// <summary>
        /// ViewModel for the decision per clashing project
        /// </summary>
        public RenameSettingsViewModel RenameSettingsViewModel { get; set; }

        /// <summary>
        /// True if dialog is shown in DownloadDialogStep.Selection
        /// </summary>
        public bool StepSelectionVisible
        {
            get { return _step == DownloadDialogStep.Selection; }
        }

        /// <summary>
        /// True if dialog is shown in DownloadDialogStep.Settings
        /// </summary>
        public bool StepSettingsVisible
        {
            get { return _step == DownloadDialogStep.Settings; }
        }

        /// <summary>
        /// True if dialog is shown in DownloadDialogStep.CustomOverride
        /// </summary>
        public bool StepCustomOverrideVisible
        {
            get { return _step == DownloadDialogStep.CustomOverride; }
        }

        /// <summary>
        /// Folder the projects are stored in
        /// </summary>
        public string DestinationPath
        {
            get { return _destinationPath; }
            set
            {
                SetProperty(ref _destinationPath, value);
                FinishCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Existing projects of the same name are overridden
        /// </summary>
        public bool OverrideAll
        {
            get { return _downloadSettingsStore.OverrideSettings.OverrideType == OverrideType.OverrideAll; }
            set { if (value) SetOverrideType(OverrideType.OverrideAll); }
        }

        /// <summary>
        /// Projects whose name exists are stored under a free name
        /// </summary>
        public bool RenameAll
        {
            get { return _downloadSettingsStore.OverrideSettings.OverrideType == OverrideType.RenameAll; }
            set { if (value) SetOverrideType(OverrideType.RenameAll); }
        }

        /// <summary>
        /// The user decides for each project whose name exists
        /// </summary>
        public bool Custom
        {
            get { return _downloadSettingsStore.OverrideSettings.OverrideType == OverrideType.Custom; }
            set { if (value) SetOverrideType(OverrideType.Custom); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadDialogViewModel(DownloadDialogSelectionViewModel selectionViewModel,
                                        RenameSettingsViewModel renameSettingsViewModel,
                                        DownloadSettingsStore downloadSettingsStore,
                                        DownloadHandler downloadHandler)
        {
            _downloadHandler = downloadHandler;
            _downloadSettingsStore = downloadSettingsStore;
            _destinationPath = downloadSettingsStore.DestinationPath;
            _dialogService = new ZalleviaDialogService();
            SelectionViewModel = selectionViewModel;
            RenameSettingsViewModel = renameSettingsViewModel;
            // Both steps' inputs decide whether Next is possible.
            SelectionViewModel.PropertyChanged += ChildViewModelOnPropertyChanged;
            RenameSettingsViewModel.PropertyChanged += ChildViewModelOnPropertyChanged;

            InitCommand = new DelegateCommand<ZalleviaMainWindow>(InitCommandExecute);
            CancelCommand = new DelegateCommand<ZalleviaMainWindow>(dialogWindow => dialogWindow.Close());
            NextCommand = new DelegateCommand<ZalleviaMainWindow>(NextCommandExecute, NextCommandCanExecute);
            FinishCommand = new DelegateCommand<ZalleviaMainWindow>(FinishCommandExecute, FinishCommandCanExecute);
            BrowseCommand = new DelegateCommand(BrowseCommandExecute);
        }

        /// <summary>
        /// Sets how name clashes are handled
        /// </summary>
        private void SetOverrideType(OverrideType overrideType)
        {
            _downloadSettingsStore.OverrideSettings.OverrideType = overrideType;
            OnPropertyChanged("OverrideAll");
            OnPropertyChanged("RenameAll");
            OnPropertyChanged("Custom");
        }

        /// <summary>
        /// Adjusts the visibility of the steps and the buttons
        /// </summary>
        private void AdjustVisibility()
        {
            OnPropertyChanged("StepSelectionVisible");
            OnPropertyChanged("StepSettingsVisible");
            OnPropertyChanged("StepCustomOverrideVisible");

            NextCommand.RaiseCanExecuteChanged();
            FinishCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Initializes the viewmodel
        /// </summary>
        private void InitCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            _dialogService.RegisterPotentialOwner(dialogWindow);
            // On failure the selection view model has already shown its message.
            if (!SelectionViewModel.InitViewModel(_downloadHandler))
            {
                Application.Current?.Dispatcher.InvokeAsync(() =>
                {
                    dialogWindow.Close();
                });
                return;
            }

            Step = DownloadDialogStep.Selection;
        }

        /// <summary>
        /// Selection: to the settings. CustomOverride: stores the current project as chosen, then
        /// the next clashing project or the end.
        /// </summary>
        private void NextCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            if (Step == DownloadDialogStep.Selection)
            {
                SelectionViewModel.Persist();
                Step = DownloadDialogStep.Settings;
            }
            else if (Step == DownloadDialogStep.CustomOverride)
            {
                RenameSettingsViewModel.PersistSettings();
                if (RenameSettingsViewModel.HasNext())
                {
                    RenameSettingsViewModel.InitNext();
                }
                else
                {
                    dialogWindow.Close();
                }
            }
        }

        /// <summary>
        /// Next needs a selected project, or an accepted decision for the current clash
        /// </summary>
        private bool NextCommandCanExecute(ZalleviaMainWindow dialogWindow)
        {
            // CanNext only in step CustomOverride: InitNext has then set its current project.
            return (Step == DownloadDialogStep.Selection && SelectionViewModel.HasSelected) ||
                   (Step == DownloadDialogStep.CustomOverride && RenameSettingsViewModel.CanNext());
        }

        /// <summary>
        /// Stores the settings, then downloads, or asks for each clashing project
        /// </summary>
        private void FinishCommandExecute(ZalleviaMainWindow dialogWindow)
        {
            _downloadSettingsStore.DestinationPath = DestinationPath;
            if (_downloadSettingsStore.OverrideSettings.OverrideType == OverrideType.Custom)
            {
                // Finds the first clash; the projects before it are already stored.
                RenameSettingsViewModel.InitViewModel(_downloadSettingsStore);
                if (RenameSettingsViewModel.HasNext())
                {
                    // InitNext before the step change, which re-queries Next and so CanNext.
                    RenameSettingsViewModel.InitNext();
                    Step = DownloadDialogStep.CustomOverride;
                }
                else
                {
                    dialogWindow.Close();
                }
            }
            else
            {
                _downloadHandler.DownloadSelection(_downloadSettingsStore);
                dialogWindow.Close();
            }
        }

        /// <summary>
        /// Finish needs step Settings and an existing destination folder
        /// </summary>
        private bool FinishCommandCanExecute(ZalleviaMainWindow dialogWindow)
        {
            return Step == DownloadDialogStep.Settings && Directory.Exists(DestinationPath);
        }

        /// <summary>
        /// Lets the user choose the destination folder by a file name in it
        /// </summary>
        private async void BrowseCommandExecute()
        {
            var vm = new FileDialogViewModel()
            {
                Title = "Download destination",
                InitialDirectory = DestinationPath,
                Filter = "Sequencer Project (*.fcz)|*.fcz",
                AddExtension = true,
                CheckFileExists = false,
                FileName = _downloadSettingsStore.SelectedProjects[0].Name + ".fcz"
            };

            if (await _dialogService.ShowSaveFileDialogAsync(vm) == DialogResult.OK)
            {
                DestinationPath = Path.GetDirectoryName(vm.FileName);
            }
        }

        /// <summary>
        /// Re-queries Next when an input of the selection or of the clash decision changes
        /// </summary>
        private void ChildViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            NextCommand.RaiseCanExecuteChanged();
        }
    }
}
