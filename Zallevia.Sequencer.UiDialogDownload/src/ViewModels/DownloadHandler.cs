using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Microsoft.Practices.Prism.Commands;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    public class DownloadHandler
    {
        /// <summary>
        /// handle to the ftp interface
        /// </summary>
        private IFilemanagementService _ftpFileHandler;

        /// <summary>
        /// Handle to the plc communication
        /// </summary>
        private IPlcCommunicationService _plcCommunicationService;

        /// <summary>
        /// Dialog service for this handler, made on first use
        /// </summary>
        private IDialogService _dialogService;

        /// <summary>
        /// Handle to background worker for the progress
        /// </summary>
        private BackgroundWorker _bw;

        /// <summary>
        /// Viewmodel for the ProgressDialog
        /// </summary>
        private ProgressDialogViewModel _progressDialogViewModel;

        /// <summary>
        /// Selection store
        /// </summary>
        private DownloadSettingsStore _store;

        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadHandler(IFilemanagementService filemanagementService,
            IPlcCommunicationService plcCommunicationService)
        {
            _ftpFileHandler = filemanagementService;
            _plcCommunicationService = plcCommunicationService;
        }

        /// <summary>
        /// Dialog service owned by the main window; made when first needed, so building the
        /// handler touches no window.
        /// </summary>
        private IDialogService DialogService
        {
            get
            {
                if (_dialogService == null)
                {
                    _dialogService = new ZalleviaDialogService();
                    _dialogService.RegisterPotentialOwner(Application.Current.MainWindow as ZalleviaMainWindow);
                }
                return _dialogService;
            }
        }

        /// <summary>
        /// Downloads all selected projects into the destination folder
        /// </summary>
        public void DownloadSelection(DownloadSettingsStore store)
        {
            // Kept for the worker, which reads the selection on another thread after this method
            // returns.
            _store = store;
            _progressDialogViewModel = new ProgressDialogViewModel()
            {
                Caption = "Downloading Programs",
                Message = "Please wait...",
                IsCancelCommandVisible = true,
                IsProgressVisible = true,
                CancelCommand = new DelegateCommand(() => _bw.CancelAsync())
            };
            DialogService.ShowProgressDialogAsync(_progressDialogViewModel);

            _bw = new BackgroundWorker() { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            _bw.ProgressChanged += (sender, args) => _progressDialogViewModel.ProgressPercent = args.ProgressPercentage;
            _bw.RunWorkerCompleted += BwOnRunWorkerCompleted;
            _bw.DoWork += BwOnDoWork;
            _bw.RunWorkerAsync();
        }

        /// <summary>
        /// Retrieves all project on the current plc
        /// </summary>
        /// <returns>The projects, or null on any error</returns>
        public List<Project> GetPlcContent()
        {
            List<Project> projects;

            FileManagementErrors error = _ftpFileHandler.GetPlcProjectList(_plcCommunicationService.CurrentConnectionConfiguration.ConnectionAddress, out projects);

            if (error == FileManagementErrors.Ok)
            {
                return projects;
            }

            return null;
        }

        /// <summary>
        /// Stores one project in the destination folder as &lt;name&gt;.fcz. OverrideAll replaces an
        /// existing file; RenameAll takes the first free name of name, name_1, name_2 ...
        /// </summary>
        public FileManagementErrors SaveToDestination(Project project, DownloadSettingsStore store)
        {
            if (store.OverrideSettings.OverrideType == OverrideType.RenameAll)
            {
                string name = project.Name;
                for (int i = 1; File.Exists(Path.Combine(store.DestinationPath, name + ".fcz")); i++)
                {
                    name = project.Name + "_" + i;
                }
                return _ftpFileHandler.SaveFile(Path.Combine(store.DestinationPath, name + ".fcz"), project, false);
            }

            return _ftpFileHandler.SaveFile(Path.Combine(store.DestinationPath, project.Name + ".fcz"), project, true);
        }

        /// <summary>
        /// Closes the progress dialog and shows if progress was canceled
        /// </summary>
        private void BwOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _progressDialogViewModel.FireCompleted();

            if (e.Cancelled)
            {
                DialogService.ShowMessageDialogAsync("Progress canceled!", "Progress information",
                    DialogButton.OK, DialogIcon.Warning);
            }
            else if (e.Error != null)
            {
                DialogService.ShowMessageDialogAsync("Error: " + e.Error.Message, "Error",
                     DialogButton.OK, DialogIcon.Error);
            }
        }

        /// <summary>
        /// Stores the list of projects; stops at the first error
        /// </summary>
        private void BwOnDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            var itemsCount = _store.SelectedProjects.Count;
            var workedOnCounter = 0.0;
            foreach (Project project in _store.SelectedProjects)
            {
                // check if user pressed cancel
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                _progressDialogViewModel.Message = $"Please wait...\nDownloading project: {project.Name}";

                if (SaveToDestination(project, _store) != FileManagementErrors.Ok)
                {
                    DialogService.ShowMessageDialogAsync("Error: Project could not be downloaded", "Error",
                        DialogButton.OK, DialogIcon.Error);
                    return;
                }

                ++workedOnCounter;
                worker.ReportProgress((int)((workedOnCounter / itemsCount) * 100));
            }
        }
    }
}
