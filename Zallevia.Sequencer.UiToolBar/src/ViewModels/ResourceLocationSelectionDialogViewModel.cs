/*
 * Backs a dialog in which the user picks a resource definition file (.frz) and chooses a local or
 * a remote source. The constructor prepares a default local file and creates a dialog service
 * owned by the application's main window. The folder command opens a file picker and replaces
 * SelectedLocalPath only when the picker is accepted. Finish and Cancel both close the window and
 * record the outcome in FinishedSuccessful. SelectedLocal and SelectedRemote behave as a radio
 * pair over one enum field.
 */
namespace Zallevia.Sequencer.UiToolBar.ViewModels
{
    using System;
    using System.IO;
    using System.IO.Compression;

    using Zallevia.CustomWindow;
    using Zallevia.DialogService;
    using Zallevia.Windows.Ftp;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;

    public class ResourceLocationSelectionDialogViewModel : BindableBase
    {
        /// <summary>
        /// Single source of truth for the local/remote choice; SelectedRemote and SelectedLocal are
        /// only views of it.
        /// </summary>
        private LocalRemoteSelection _localRemoteSelectionValue;

        private ZalleviaDialogService _dialogService;

        public bool FinishedSuccessful { get; set; }

        #region SelectedLocalPath

        public string SelectedLocalPath
        {
            get;
            set;
        }

        #endregion

        #region SelectedProject

        public string SelectedProjectName
        {
            get;
            set;
        }
        #endregion

        #region SelectedRemote

        /// <summary>
        /// Only true is acted on, and false is ignored. A radio button is cleared by checking its
        /// partner, so notifying both properties keeps the pair consistent.
        /// </summary>
        public bool SelectedRemote
        {
            get
            {
                return _localRemoteSelectionValue == LocalRemoteSelection.Remote;
            }
            set
            {
                if (value)
                {
                    _localRemoteSelectionValue = LocalRemoteSelection.Remote;
                    OnPropertyChanged(nameof(SelectedRemote));
                    OnPropertyChanged(nameof(SelectedLocal));
                    OnPropertyChanged("Radia");
                }
            }
        }

        #endregion

        #region SelectedLocal

        public bool SelectedLocal
        {
            get
            {
                return _localRemoteSelectionValue == LocalRemoteSelection.Local;
            }
            set
            {
                if (value)
                {
                    _localRemoteSelectionValue = LocalRemoteSelection.Local;
                    OnPropertyChanged(nameof(SelectedLocal));
                    OnPropertyChanged(nameof(SelectedRemote));
                }
            }
        }

        #endregion

        #region ShowSelectFolderDialogCommand

        public DelegateCommand ShowSelectFolderDialogCommand { get; set; }

        #endregion

        public DelegateCommand<ZalleviaMainWindow> CancelCommand { get; set; }

        public DelegateCommand<ZalleviaMainWindow> FinishCommand { get; set; }
        /// <summary>
        /// Relative to the user's Documents folder.
        /// </summary>
        private readonly string ResourceSubPath = @"Zallevia\Sequencer\CECC-X-M1.frz";

        public ResourceLocationSelectionDialogViewModel()
        {
            this.ShowSelectFolderDialogCommand = new DelegateCommand(this.DoShowSelectFolderDialogCommand);

            this.FinishCommand = new DelegateCommand<ZalleviaMainWindow>(this.DoFinishCommand);
            this.CancelCommand = new DelegateCommand<ZalleviaMainWindow>(this.DoCancelCommand);

            // The default is a fixed file under the user's Documents folder, for example
            // Documents\Zallevia\Sequencer\CECC-X-M1.frz.
            this.SelectedLocalPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ResourceSubPath);

            // The containing folder is created if missing, and the resource definition that ships
            // with the program is zipped into the default file unless that file exists already.
            Directory.CreateDirectory(Path.GetDirectoryName(SelectedLocalPath));
            // An existing file is never replaced. ZipFile.CreateFromDirectory would throw if the
            // destination already existed, so this check also keeps the constructor from failing
            // on later runs.
            if (!File.Exists(SelectedLocalPath))
                ZipFile.CreateFromDirectory(Path.Combine(AppContext.BaseDirectory, "ResourceDefinition"), SelectedLocalPath);

            _dialogService = new ZalleviaDialogService();
            // Registering the main window lets dialogs from this service open as owned by it.
            _dialogService.RegisterPotentialOwner(System.Windows.Application.Current.MainWindow);
        }

        /// <summary>
        /// Awaits the open-file dialog without blocking the UI. Any result other than Accept leaves
        /// the current path unchanged.
        /// </summary>
        private async void DoShowSelectFolderDialogCommand()
        {
            FileDialogViewModel vm = new FileDialogViewModel
                                        {
                                            Title = "Open",
                                            InitialDirectory = "c",
                                            Filter = "Resource Definition (*.frz)|*.frz",
                                            CheckFileExists = true,
                                            CheckPathExists = true,
                                        };

            var result = await _dialogService.ShowOpenFileDialogAsync(vm, null);

            if (result == Zallevia.DialogService.DialogResult.Accept)
            {
                SelectedLocalPath = vm.FileName;
                // SelectedLocalPath is an auto-property that raises nothing itself, so the change
                // is announced here for the bound text.
                this.OnPropertyChanged(nameof(SelectedLocalPath));
            }
        }

        private void DoFinishCommand(ZalleviaMainWindow dialogWindow)
        {
            // Set before closing, so code that reads it once the window has closed sees the
            // outcome.
            FinishedSuccessful = true;
            dialogWindow.Close();
        }

        private void DoCancelCommand(ZalleviaMainWindow dialogWindow)
        {
            FinishedSuccessful = false;
            dialogWindow.Close();
        }
    }
}
