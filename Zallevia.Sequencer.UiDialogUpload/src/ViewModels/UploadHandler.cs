using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiDialogUpload.ViewModels
{
    public class UploadHandler
    {
        /// <summary>
        /// handle to the ftp interface
        /// </summary>
        private IFilemanagementService _ftpFileHandler;

        /// <summary>
        /// Handle to project handler
        /// </summary>
        private IProjectService _projectService;

        /// <summary>
        /// Handle to the plc communication
        /// </summary>
        private IPlcCommunicationService _plcCommunicationService;

        /// <summary>
        /// Dialog service for this viewmodel
        /// </summary>
        private readonly IDialogService _dialogService;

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
        private UploadSettingsStore _store;

        /// <summary>
        /// Constructor
        /// </summary>
        public UploadHandler(IFilemanagementService filemanagementService,
            IProjectService projectService,
            IPlcCommunicationService plcCommunicationService)
        {
            _ftpFileHandler = filemanagementService;
            _projectService = projectService;
            _plcCommunicationService = plcCommunicationService;
            var owner = Application.Current.MainWindow as ZalleviaMainWindow;

            _dialogService = new ZalleviaDialogService();
            _dialogService.RegisterPotentialOwner(owner);
        }

        /// <summary>
        /// Uploads all selected elements
        /// </summary>
        public void UploadSelection(UploadSettingsStore store)
        {
            // Kept for the worker, which reads the selection on another thread after this method
            // returns.
            _store = store;
            /*
             * Init Progess information 
             */
            _progressDialogViewModel = new ProgressDialogViewModel();
            _progressDialogViewModel.Caption = "Uploading Programs";
            _progressDialogViewModel.Message = "Please wait...\nCurrent Uploaded Project: ";
            _progressDialogViewModel.IsCancelCommandVisible = true;
            _progressDialogViewModel.IsProgressVisible = true;
            _progressDialogViewModel.CancelCommand = new DelegateCommand(ExecuteCancelCommand);

            // Shown before the worker starts so progress and cancel are available from the first
            // item.
            _dialogService.ShowProgressDialogAsync(_progressDialogViewModel);

            /* Init background worker */
            _bw = new BackgroundWorker();
            _bw.WorkerSupportsCancellation = true;
            _bw.WorkerReportsProgress = true;
            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the
            // synchronization context captured by RunWorkerAsync.
            _bw.ProgressChanged += delegate (object o, ProgressChangedEventArgs args)
            {
                _progressDialogViewModel.ProgressPercent = args.ProgressPercentage;
            };

            _bw.RunWorkerCompleted += BwOnRunWorkerCompleted;
            _bw.DoWork += BwOnDoWork;

            /* start the background worker */
            _bw.RunWorkerAsync();
        }

        /// <summary>
        /// Retrieves all project on the current plc
        /// </summary>
        /// <returns></returns>
        public List<Entities.ProgramElements.Project> GetPlcContent()
        {
            List<Entities.ProgramElements.Project> projects;

            // Requires a current connection configuration; any error code, not only a lost
            // connection, yields null.
            FileManagementErrors error = _ftpFileHandler.GetPlcProjectList(_plcCommunicationService.CurrentConnectionConfiguration.ConnectionAddress, out projects);
            
            if (error == FileManagementErrors.NoFileManagementErrors)
            {
                return projects;
            }
            
            return null;
        }


        /// <summary>
        /// Resets progress bar and shows if progress was canceled
        /// </summary>
        private void BwOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The progress dialog is completed first, before any status message.
            _progressDialogViewModel.FireCompleted();
         
            // Handle status message
            if (e.Cancelled)
            {
                // Cancelled is set only when DoWork sets e.Cancel; its early returns after its own
                // error messages complete normally, so no second message appears.
                _dialogService.ShowMessageDialogAsync("Progress canceled!", "Progress information",
                    DialogButton.OK, DialogIcon.Warning);
            }
            else if (e.Error != null)
            {
                // Exceptions thrown in DoWork arrive here as e.Error.
                _dialogService.ShowMessageDialogAsync("Error: " + e.Error.Message, "Error",
                     DialogButton.OK, DialogIcon.Error);
            }
        }

        /// <summary>
        /// Handles the exceution of cancel command from backgroudworker
        /// </summary>
        private void ExecuteCancelCommand()
        {
            // Only requests cancellation; DoWork checks it before each item, so an upload already
            // running finishes.
            _bw.CancelAsync();
        }

        /// <summary>
        /// Uploads the list of projects
        /// </summary>
        private void BwOnDoWork(object sender, DoWorkEventArgs e)
        {
            // Get handle to the worker
            var worker = sender as BackgroundWorker;
            if (worker == null)
            {
                // Something has gone really wrong
                return;
            }


            // Get number of items to work on
            // Check if not too much items ar selcted
            var itemsCount = _store.SelectedProjects.Count;
            // Only one selected project per run; with more, nothing is uploaded. The count
            // includes skipped entries.
            if (itemsCount > 1)
            {
                _dialogService.ShowMessageDialogAsync("Error: Too many projects seleceted. Only select one project.", "Error", DialogButton.OK, DialogIcon.Error);
                return;
            }

            var workedOnCounter = 0.0;
            // main loop doing the work
            foreach (ProjectUploadInfo importItem in _store.SelectedProjects)
            {
                // check if user pressed cancel
                if (worker.CancellationPending)
                {
                    // Marks the run as cancelled so the completion handler shows the cancel
                    // message.
                    e.Cancel = true;
                    return;
                }

                // handle skipping an item
                if (importItem.Skip) continue;

                // Check if project is saved
                if (importItem.ProjectDefinition.Saved == false)
                {
                    // An unsaved project stops the run; later entries are not uploaded.
                    _dialogService.ShowMessageDialogAsync("Error: Project is not stored", "Error", DialogButton.OK, DialogIcon.Error);
                    return;
                }


                _progressDialogViewModel.Message = $"Please wait...\nUploading project: {importItem.ProjectDefinition.Name} as {importItem.UploadName}";


                // this item is not skipped, spawn upload
                if (System.IO.Path.GetDirectoryName(importItem.ProjectDefinition.SaveLocation) != null)
                {
                    // Without a directory part in SaveLocation nothing is sent, but the item still
                    // counts toward progress.
                    var filemanagementError = _ftpFileHandler.UploadFileToPlc(_plcCommunicationService.CurrentConnectionConfiguration.ConnectionAddress, importItem.ProjectDefinition, importItem.UploadName);
                    if (filemanagementError != FileManagementErrors.NoFileManagementErrors)
                    {
                        _dialogService.ShowMessageDialogAsync("Error: Project could not be uploaded", "Error",
                            DialogButton.OK, DialogIcon.Error);
                        // Stops at the first failed upload; remaining entries are left out.
                        return;
                    }
                }

                ++workedOnCounter;
                // Share of selected entries done, e.g. one of one gives 100; skipped entries
                // report nothing.
                worker.ReportProgress((int)((workedOnCounter / itemsCount) * 100));
            }
        }
    }
}
