using System;
using System.IO;
using System.Windows;
using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServiceApplicationShutdownTask.Interface;
using Zallevia.Sequencer.ServiceFilemanagement;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.ServiceScanNetwork.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiDialogDownload.ServiceDefinitions;
using Zallevia.Sequencer.UiDialogUpload.ServiceDefinitions;
using Zallevia.Sequencer.UiToolBar.Views;
using Zallevia.Windows.Ftp;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;


#pragma warning disable CS0108
namespace Zallevia.Sequencer.UiToolBar
{
    namespace ViewModels
    {
        /// <summary>
        /// ViewModel of the toolbar with the project, connection and CAD view commands.
        /// </summary>
        public class ToolBarViewModel : BindableBase
        {
            private IEventAggregator _eventAggregator;
            private readonly string DefaultSavePathSubDirectory = "Zallevia\\Sequencer";
            private string DefaultSavePath = "";
            private IFilemanagementService _filemanagementService;
            private IProjectService _projectService;
            private IApplicationShutdownTasksService _applicationShutdownTasksService;
            private readonly IDialogService _dialogService;
            private readonly IDownloadDialogService _downloadDialogService;
            private readonly IUploadDialogService _uploadDialogService;
            private readonly IPlcCommunicationService _plcCommunicationService;

            private Project _currentSelectedProject;
            private ProgressDialogViewModel _connectBusyDialogViewModel;
            private bool _teachAreaVisible;
            private bool _cadTeachActive;
            private INetworkScanService _networkScanService;
            private bool _cadViewVisible;
            private bool _isConnected;
            private bool _controlWriteAccess;

            #region Commands

            public DelegateCommand ConnectCommand { get; set; }

            public DelegateCommand DisconnectCommand { get; set; }

            public DelegateCommand UploadCommand { get; set; }

            public DelegateCommand DownloadCommand { get; set; }

            public DelegateCommand NewProjectCommand { get; set; }

            public DelegateCommand OpenProjectCommand { get; set; }

            public DelegateCommand SaveCommand { get; set; }

            public DelegateCommand SaveAsCommand { get; set; }
 
            public DelegateCommand CadTeachPositionCommand { get; set; }

            public DelegateCommand CadCameraTopViewCommand { get; set; }

            public DelegateCommand CadCameraRightViewCommand { get; set; }

            public DelegateCommand CadCameraFrontViewCommand { get; set; }

            public DelegateCommand CadCameraZoomInCommand { get; set; }

            public DelegateCommand CadCameraZoomOutCommand { get; set; }

            public DelegateCommand CadCameraDefaultViewCommand { get; set; }
            #endregion

            public bool Teach3dAreaVisible
            {
                get { return _teachAreaVisible; }
                set { SetProperty(ref _teachAreaVisible, value); }
            }

            public bool CadTeachActive
            {
                get { return _cadTeachActive; }
                set
                {
                    // Setting the same value does nothing. A real change re-evaluates the camera
                    // and teach commands; of these, only CadTeachPositionCommand depends on this
                    // flag.
                    if (_cadTeachActive == value) return;
                    _cadTeachActive = value;
                    CadCameraDefaultViewCommand.RaiseCanExecuteChanged();
                    CadCameraFrontViewCommand.RaiseCanExecuteChanged();
                    CadCameraRightViewCommand.RaiseCanExecuteChanged();
                    CadCameraTopViewCommand.RaiseCanExecuteChanged();
                    CadTeachPositionCommand.RaiseCanExecuteChanged();
                }
            }

            public bool IsConnected
            {
                get { return _isConnected; }
                private set { SetProperty(ref _isConnected, value); }
            }
            public bool ControlWriteAccess
            {
                get { return _controlWriteAccess; }
                set
                {
                    SetProperty(ref _controlWriteAccess, value);
                    // The value is written to the controller's WriteAccess bit on every
                    // assignment, even when SetProperty finds it unchanged. The connection-state
                    // handler sets this to false for every state other than Connected, so each
                    // such change also sends false to the controller.
                    _plcCommunicationService.SetSequencerControlWordState(SequencerControlWord.WriteAccess, _controlWriteAccess);

                }
            }
           
            /// <summary>
            /// The constructor of the ViewModel.
            /// </summary>
            /// <param name="eventAggregator">The global event-aggregator service.</param>
            /// <param name="projectService">The project service.</param>
            /// <param name="filemanagementService">The filemanagement service.</param>
            /// <param name="plcCommService">The plc communication service.</param>
            public ToolBarViewModel(
                     IEventAggregator eventAggregator,
                     IProjectService projectService,
                     IFilemanagementService filemanagementService,
                     IPlcCommunicationService plcCommService,
                     INetworkScanService networkScanService,
                     IApplicationShutdownTasksService applicationShutdownTasksService)
            {
                _eventAggregator = eventAggregator;

                _plcCommunicationService = plcCommService;
                _filemanagementService = filemanagementService;
                _projectService = projectService;
                _networkScanService = networkScanService;

                _applicationShutdownTasksService = applicationShutdownTasksService;
                // WaitForApplicationShutdown is registered as a shutdown task and must report back
                // through FinishedTask when it ends.
                _applicationShutdownTasksService.SubscribeApplicationShutdownTask(WaitForApplicationShutdown, 1);


                NewProjectCommand = new DelegateCommand(NewProjectCommandExecute);
                OpenProjectCommand = new DelegateCommand(OpenProjectCommandExecute);
                SaveCommand = new DelegateCommand(SaveProjectCommandExecute);
                SaveAsCommand = new DelegateCommand(SaveAsCommandExecute);

                // Connect is enabled only in Disconnected; Disconnect, Upload and Download only in
                // Connected. Any other connection state value disables all four. The handler for
                // ConnectionStateChanged re-evaluates them.
                ConnectCommand = new DelegateCommand(ConnectCommandExecute,PlcConnectionNotEstablished);
                DisconnectCommand = new DelegateCommand(DisconnectCommandExecute, PlcConnectionEstablished);
                UploadCommand = new DelegateCommand(UploadCommandExecute, PlcConnectionEstablished);
                DownloadCommand = new DelegateCommand(DownloadCommandExecute, PlcConnectionEstablished);

                _dialogService = new ZalleviaDialogService();
                // Application.Current.MainWindow must already exist when this view model is built,
                // since it becomes the owner of all dialogs shown through this service.
                _dialogService.RegisterPotentialOwner(Application.Current.MainWindow);

                _uploadDialogService = new UploadDialogService();
                _downloadDialogService = new DownloadDialogService();

                // Hook up events handler 
                eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(SelectedProjectChanged);

                // Create the Default SavePath if not exists
                DefaultSavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DefaultSavePathSubDirectory);
                // this method simply ignores the request if the directory already exists - so it is just sure that it is initialy available
                Directory.CreateDirectory(DefaultSavePath);
                // Both handlers run on every connection change or failure and keep command
                // enablement, IsConnected and the busy dialog in step with the service.
                _plcCommunicationService.ConnectionStateChanged += PlcCommunicationServiceOnConnectionStateChanged;
                _plcCommunicationService.ConnectionError += PlcCommunicationServiceOnConnectionError;

                eventAggregator.GetEvent<Teach3dAreaVisibleChangedEvent>().Subscribe(TeachArea3dVisibleChangedEventHandler);

                //Cad camera 

                CadCameraDefaultViewCommand = new DelegateCommand(CadCameraDefaultViewCommandExecute, CadCameraDefaultViewCommandCanExecute);
                CadCameraTopViewCommand = new DelegateCommand(CadCameraTopViewCommandExecute, CadCameraTopViewCommandCanExecute);
                CadCameraRightViewCommand = new DelegateCommand(CadCameraRightViewCommandExecute, CadCameraRightViewCommandCanExecute);
                CadCameraFrontViewCommand = new DelegateCommand(CadCameraFrontViewCommandExecute, CadCameraFrontViewCommandCanExecute);
                CadCameraZoomInCommand = new DelegateCommand(CadCameraZoomInCommandExecute);
                CadCameraZoomOutCommand = new DelegateCommand(CadCameraZoomOutCommandExecute);
                CadTeachPositionCommand = new DelegateCommand(CadTeachPositionCommandExecute,CadTeachPositionCommandCanExecute);
                // The Cad commands must exist before CadTeachActive changes, because its setter
                // raises CanExecuteChanged on them. Here the field is already false, so the setter
                // returns at once.
                CadTeachActive = false;
                Teach3dAreaVisible = false;
              
                // This event is the only path that sets CadTeachActive back to false.
                _eventAggregator.GetEvent<CadTeachPositionFinished>().Subscribe(CadTeachPositionFinishedHandler);
            }

            /// <summary>
            /// Method which gets invoke, if the new button is pressed.
            /// </summary>
            private async void NewProjectCommandExecute()
            {
                // If the list already holds 16 or more projects, the command returns without
                // showing any dialog.
                int count = 0;
                foreach (Project project in _projectService.ProjectList.Projects)
                    count++;

                if (count > 15)
                    return;

                ResourceLocationSelectionDialogViewModel _vm = new ResourceLocationSelectionDialogViewModel();
                var dialog = new ResourceLocationSelectionDialog(_vm);

                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();

                // Closing the dialog without finishing leaves everything unchanged.
                if (_vm.FinishedSuccessful)
                {
                    if (String.IsNullOrEmpty(_vm.SelectedProjectName))
                    {
                        await _dialogService.ShowMessageDialogAsync("The project name is empty.", "Invalid project name",
                            DialogButton.OK, DialogIcon.Information);
                        return;
                    }
                    else
                    {
                        // Names are compared with ==, which is case-sensitive, so "Mix" and "mix"
                        // are both accepted as distinct projects.
                        foreach (Project p in _projectService.ProjectList.Projects)
                        {
                            if (p.Name == _vm.SelectedProjectName)
                            {
                                await _dialogService.ShowMessageDialogAsync("The project name already exists.", "Invalid project name",
                                    DialogButton.OK, DialogIcon.Information);
                                return;
                            }
                        }
                    }

                    // Creating the local project
                    if (_vm.SelectedLocal == true)
                    {
                        if (string.IsNullOrEmpty(_vm.SelectedLocalPath))
                        {
                            await _dialogService.ShowMessageDialogAsync("The resource definition file supplied is not vaild.", "Invalid file selected",
                                DialogButton.OK, DialogIcon.Information);
                            return;
                        }
                        else
                        {
                            // The extension check below is case-sensitive, so a file ending in
                            // ".FRZ" is rejected.
                            FileInfo file = new FileInfo(_vm.SelectedLocalPath);
                            // Only resource definition files are accepted
                            if (file.Extension != ".frz")
                            {
                                await _dialogService.ShowMessageDialogAsync("The resource definition file supplied is not vaild.", "Invalid file selected",
                                    DialogButton.OK, DialogIcon.Information);
                                return;
                            }
                        }

                        Project project;
                        // The out project is used only when the result is Success; on any other
                        // result the user sees a generic file error.
                        if (_filemanagementService.CreateNewFileLocal(_vm.SelectedLocalPath, _vm.SelectedProjectName, out project) != FileManagementErrors.Success)
                        {
                            await _dialogService.ShowMessageDialogAsync("File Error.", "Invalid file",
                                DialogButton.OK, DialogIcon.Information);
                            return;
                        }

                        _projectService.AddProject(project);
                    }

                    // Creating the remote project
                    if (_vm.SelectedRemote == true)
                    {
                        // A remote project can only be created while the connection state is
                        // Connected. The FTP address below is taken from the current connection
                        // configuration.
                        if (!PlcConnectionEstablished())
                        {
                            await _dialogService.ShowMessageDialogAsync("Not connected to any PLC.", "No connection",
                                    DialogButton.OK, DialogIcon.Information);
                            return;
                        }

                        Project project;
                        if (_filemanagementService.CreateNewFileFtp(_plcCommunicationService.CurrentConnectionConfiguration.ConnectionAddress, _vm.SelectedProjectName, out project) != FileManagementErrors.Success)
                        {
                            await _dialogService.ShowMessageDialogAsync("File Error.", "Invalid file",
                                DialogButton.OK, DialogIcon.Information);
                            return;
                        }

                        _projectService.AddProject(project);
                    }
                }
            }

            /// <summary>
            /// Method which gets invoke, if the open button is pressed.
            /// </summary>
            private async void OpenProjectCommandExecute()
            {
                // Same limit as for a new project: with 16 or more projects open, nothing happens.
                int count = 0;
                foreach (Project project in _projectService.ProjectList.Projects)
                    count++;

                if (count > 15)
                    return;

                FileDialogViewModel vm = new FileDialogViewModel()
                {
                    Title = "Open",
                    InitialDirectory = ("c"),
                    Filter = "Sequencer Project (*.fcz)|*.fcz",
                    CheckFileExists = true,
                    CheckPathExists = true
                };
                var dlgResult = await _dialogService.ShowOpenFileDialogAsync(vm);

                if (dlgResult == DialogResult.OK)
                {
                    Project project;
                    FileInfo fileInfo = new FileInfo(vm.FileName);
                    // The dialog filter does not stop a typed name with another extension, so the
                    // extension is checked again here. The check is case-sensitive, so ".FCZ" is
                    // rejected.
                    if (fileInfo.Extension != ".fcz")
                    {
                        await _dialogService.ShowMessageDialogAsync("Open project failed. The file supplied is not vaild.",
                            "Invalid file selected", DialogButton.OK, DialogIcon.Information);
                        return;
                    }

                    if (_filemanagementService.OpenFile(vm.FileName, out project) != FileManagementErrors.Success)
                    {
                        await _dialogService.ShowMessageDialogAsync("File Error.", "Not possible to open file",
                            DialogButton.OK, DialogIcon.Information);
                        return;
                    }

                    _projectService.AddProject(project);
                }
            }

            /// <summary>
            /// Method which gets invoke, if the save button is pressed.
            /// </summary>
            private async void SaveProjectCommandExecute()
            {
                if (_currentSelectedProject == null)
                {
                    await _dialogService.ShowMessageDialogAsync("There is no project selected to save.", "No project selected.",
                                        DialogButton.OK, DialogIcon.Information);
                    return;
                }

                // An unnamed project cannot be saved, because its name becomes the file name.
                if (String.IsNullOrEmpty(_currentSelectedProject.Name))
                {
                    await _dialogService.ShowMessageDialogAsync("There is no project name.", "Invalid project name.",
                                        DialogButton.OK, DialogIcon.Information);
                    return;
                }

                // A project that was never saved has no location, so it goes through Save As.
                if (String.IsNullOrEmpty(_currentSelectedProject.SaveLocation))
                {
                    SaveAsCommandExecute();
                    return;
                }

                // A name that no longer matches the file name is routed to Save As. For example,
                // Name "Mix" with SaveLocation "C:\p\Mix2.fcz" opens the dialog instead of writing
                // to Mix2.fcz.
                if (_currentSelectedProject.Name != Path.GetFileNameWithoutExtension(_currentSelectedProject.SaveLocation))
                {
                    //Name does not fit, Save as Dialog is called
                    SaveAsCommandExecute();
                    return;
                }
                else
                {
                    // Nothing is written if the project reports no changes since the last save.
                    if (_currentSelectedProject.Saved == true)
                        return; // Project has not changed -> saving not required. 

                    // The third argument is true here, as in Save As when the target file already
                    // exists; Save As passes false only for a new file.
                    FileManagementErrors err = _filemanagementService.SaveFile(_currentSelectedProject.SaveLocation, _currentSelectedProject, true);

                    if (err != FileManagementErrors.Success)
                    {
                        await _dialogService.ShowMessageDialogAsync("File Error.", "Not possible to save file. Error in: " + err.ToString(),
                                DialogButton.OK, DialogIcon.Information);
                        return;
                    }
                }
            }

            /// <summary>
            /// Method which gets invoke, if the save as button is pressed.
            /// </summary>
            private async void SaveAsCommandExecute()
            {
                if (_currentSelectedProject == null)
                {
                    await _dialogService.ShowMessageDialogAsync("There is no project selected to save.", "No project selected.",
                                        DialogButton.OK, DialogIcon.Information);
                    return;
                }

                if (String.IsNullOrEmpty(_currentSelectedProject.Name))
                {
                    await _dialogService.ShowMessageDialogAsync("There is no project name.", "Invalid project name.",
                                        DialogButton.OK, DialogIcon.Information);
                    return;
                }

                // The suggested file name is the project name with ".fcz", placed in the default
                // folder under the personal documents folder.
                FileDialogViewModel vm = new FileDialogViewModel()
                {
                    Title = String.Format("Save As Project {0}", _currentSelectedProject.Name),
                    InitialDirectory = (DefaultSavePath),
                    Filter = "Sequencer Project (*.fcz)|*.fcz",
                    AddExtension = true,
                    CheckFileExists = false,
                    FileName = String.Format("{0}.fcz", _currentSelectedProject.Name)
                };

                var dlgResult = await _dialogService.ShowSaveFileDialogAsync(vm);

                String newFilename = Path.GetFileNameWithoutExtension(vm.FileName);
                // This rebuilds the path so it always ends in ".fcz", whatever extension was
                // typed. For example, "C:\p\Mix.txt" becomes "C:\p\Mix.fcz" and "C:\p\Mix.v2.fcz"
                // stays "C:\p\Mix.v2.fcz". The existence check and the save below both use this
                // rewritten name.
                vm.FileName = Path.GetDirectoryName(vm.FileName) + Path.DirectorySeparatorChar + newFilename + ".fcz";

                if (dlgResult == DialogResult.OK)
                {
                    // If the rewritten path already exists, the user must confirm before it is
                    // overwritten.
                    if (File.Exists(vm.FileName) == true)
                    {
                        // Ask the user to overwrite
                        var retVal = await _dialogService.ShowMessageDialogAsync(String.Format("A project file with the same name ({0}) already exists in this path. \nDo you want to override it?", Path.GetFileName(vm.FileName)), "Already existing project.",
                           DialogButton.YesNo, DialogIcon.Question);

                        // "No" restarts Save As from the beginning so another name can be chosen.
                        // "Cancel" stops. Any other result is treated as "Yes" and the existing
                        // file is overwritten.
                        switch (retVal) { 
                            case DialogResult.No:
                                SaveAsCommandExecute();
                                return;
                            case DialogResult.Cancel:
                                return;
                            // Do not break -> 1. Yes
                            default:
                                break;
                        }

                        FileManagementErrors err = _filemanagementService.SaveFile(vm.FileName, _currentSelectedProject, true);

                        if (err != FileManagementErrors.Success)
                        {
                            await _dialogService.ShowMessageDialogAsync("File Error.", "Not possible to save file",
                                DialogButton.OK, DialogIcon.Information);
                            return;
                        }
                    }
                    else
                    {
                        FileManagementErrors err = _filemanagementService.SaveFile(vm.FileName, _currentSelectedProject, false);

                        if (err != FileManagementErrors.Success)
                        {
                            await _dialogService.ShowMessageDialogAsync("File Error.", "Not possible to save file. Error in: " + err.ToString(),
                                DialogButton.OK, DialogIcon.Information);
                            return;
                        }
                    }
                    // This is published only after a successful write, so listeners hear nothing
                    // on cancel or on a failed save.
                    _eventAggregator.GetEvent<SequenceNameChanged>().Publish(_currentSelectedProject);
                }
      
            }

            /// <summary>
            /// Method which gets invoke, if the connect button is pressed.
            /// </summary>
            private void ConnectCommandExecute()
            {

                var vm = new ConnectDialogViewModel(_networkScanService);

                Window connectDialog = new ConnectDialog(vm);

                connectDialog.Owner = Application.Current.MainWindow;
                connectDialog.ShowDialog();

                if (vm.DialogResult == ConnectDialogResult.Connect)
                {
                    ConnectionConfiguration con = new ConnectionConfiguration();
                    con.ConnectionAddress = vm.IpAddress.ToString();
                    // The controller port is fixed; the connect dialog supplies only the address.
                    con.ConnectionPort = 4444;

                    ShowTryConnectionDialog();
                    // The busy dialog is created before Connect is called. That way the
                    // state-change and error handlers find _connectBusyDialogViewModel already
                    // set, even if they fire during this call.
                    _plcCommunicationService.Connect(con);
                }

            }

            /// <summary>
            /// Method which gets invoke, if the disconnect button is pressed.
            /// </summary>
            private void DisconnectCommandExecute()
            {
                _plcCommunicationService.Disconnect();
            }

            /// <summary>
            /// Method which gets invoke, if the upload button is pressed.
            /// </summary>
            private void UploadCommandExecute()
            {
                _uploadDialogService.ShowUploadDialog();
            }

            /// <summary>
            /// Method which gets invoke, if the download button is pressed.
            /// </summary>
            private void DownloadCommandExecute()
            {
                _downloadDialogService.ShowDownloadDialog();
            }





            /// <summary>
            /// Validates if the default camera view can be set.
            /// </summary>
            private bool CadCameraDefaultViewCommandCanExecute()
            {
                return true;
            }

            /// <summary>
            /// Method which gets invoke, if the CadCameraDefaultView button is pressed.
            /// </summary>
            private void CadCameraDefaultViewCommandExecute()
            {
                _eventAggregator.GetEvent<CadCameraDefaultCommandEvent>().Publish(true);
            }

            /// <summary>
            /// Validates if the top camera view can be set.
            /// </summary>
            private bool CadCameraTopViewCommandCanExecute()
            {
           
                return true;
            }

            /// <summary>
            /// Method which gets invoke, if the CadCameraTopView button is pressed.
            /// </summary>
            private void CadCameraTopViewCommandExecute()
            {
                _eventAggregator.GetEvent<CadCameraTopCommandEvent>().Publish(true);
            }

            /// <summary>
            /// Validates if the right camera view can be set.
            /// </summary>
            private bool CadCameraRightViewCommandCanExecute()
            {
                return true;
            }

            /// <summary>
            /// Method which gets invoke, if the CadCameraRightViewCommand button is pressed.
            /// </summary>
            private void CadCameraRightViewCommandExecute()
            {
                _eventAggregator.GetEvent<CadCameraRightCommandEvent>().Publish(true);
            }

            /// <summary>
            /// Validates if a camera view can be executed.
            /// </summary>
            private bool CadCameraFrontViewCommandCanExecute()
            {
                return true;
            }

            /// <summary>
            /// Method which gets invoke, if the camaera Front View Command button is pressed.
            /// </summary>
            private void CadCameraFrontViewCommandExecute()
            {
                _eventAggregator.GetEvent<CadCameraFrontCommandEvent>().Publish(true);
            }

            private bool CadTeachPositionCommandCanExecute()
            {
                // Teaching is only offered while no teach is in progress.
                return !_cadTeachActive;
            }

            /// <summary>
            /// Method which gets invoke, if the CadTeachPosition button is pressed.
            /// </summary>
            private void CadTeachPositionCommandExecute()
            {
                _eventAggregator.GetEvent<CadTeachPositionCommandEvent>().Publish(true);
                // This disables the teach command until a CadTeachPositionFinished event clears
                // the flag.
                CadTeachActive = true;
            }

            /// <summary>
            /// Method which gets invoke, if the Camera Zoom In Command button is pressed.
            /// </summary>
            private void CadCameraZoomInCommandExecute()
            {
                _eventAggregator.GetEvent<CadCameraZoomInCommandEvent>().Publish(true);
            }

            /// <summary>
            /// Method which gets invoke, if the CameraZoomOutCommand button is pressed.
            /// </summary>
            private void CadCameraZoomOutCommandExecute()
            {
                _eventAggregator.GetEvent<CadCameraZoomOutCommandEvent>().Publish(true);
            }

            /// <summary>
            /// Gets invoked, if there is no connection to the plc.
            /// </summary>
            private bool PlcConnectionNotEstablished()
            {
                // This is also used as CanExecute for ConnectCommand.
                return (_plcCommunicationService.ConnectionState == ConnectionState.Disconnected);
            }

            /// <summary>
            /// Gets invoked, if a connection is established.
            /// </summary>
            private bool PlcConnectionEstablished()
            {
                // This is used as CanExecute for Disconnect, Upload and Download, and by
                // NewProject to gate remote creation.
                return (_plcCommunicationService.ConnectionState == ConnectionState.Connected);
            }

            /// <summary>
            /// Update the CurrentSelectedProject.
            /// </summary>
            /// <param name="project">The new project to check.</param>
            private void SelectedProjectChanged(Project project)
            {
                _currentSelectedProject = project;
                // The teach area is shown only when the CAD view is visible and a project is
                // selected. A null project hides it.
                Teach3dAreaVisible = _cadViewVisible && _currentSelectedProject != null;
            }

            /// <summary>
            /// Show the progress dialog for the try to connect process
            /// </summary>
            private void ShowTryConnectionDialog()
            {
                // A fresh view model is created for each attempt and replaces the previous one,
                // which is the one the state and error handlers then complete.
                _connectBusyDialogViewModel = new ProgressDialogViewModel();

                _connectBusyDialogViewModel.Caption = "Connecting...";
                _connectBusyDialogViewModel.Message = "Please wait";
                _connectBusyDialogViewModel.IsCancelCommandVisible = true;
                _connectBusyDialogViewModel.IsProgressVisible = false;
                // Create a cancel command, as we support to cancel the connect process
                _connectBusyDialogViewModel.CancelCommand = new DelegateCommand(() =>
                {
                    // abort connect
                    _plcCommunicationService.AbortConnect();
                    // The connect attempt is aborted before the dialog is closed.
                    _connectBusyDialogViewModel.FireCompleted();
                });

                // Show the dialog, but not as modal -> no not wait for the result, since we have to
                // Abort the connect
                _dialogService.ShowProgressDialogAsync(_connectBusyDialogViewModel);
            }

            private void ShowConnectionFailedDialog()
            {
                // This is not awaited, so the handler returns while the message is still shown.
                _dialogService.ShowMessageDialogAsync("The connection to the plc could not be established.", "Connection Failed", DialogButton.OK, DialogIcon.Information);
            }


            /// <summary>
            /// Event handler for the communication service. Get invoked if the connection state changes.
            /// Updates the copy of the connection state in this service.
            /// </summary>
            /// <param name="sender">Unused</param>
            /// <param name="connectionState">The new ConnectionState as Enum.</param>
            private void PlcCommunicationServiceOnConnectionStateChanged(object sender, ConnectionState connectionState)
            {
                // Update the commands, since they may change due to a change in the connection state
                DownloadCommand.RaiseCanExecuteChanged();
                UploadCommand.RaiseCanExecuteChanged();
                ConnectCommand.RaiseCanExecuteChanged();
                DisconnectCommand.RaiseCanExecuteChanged();

                IsConnected = connectionState == ConnectionState.Connected;

                
                // The FTP server is started for the current configuration's address on every state
                // change that ends in Connected. This branch reads the service's state, while
                // IsConnected above uses the event argument.
                if (_plcCommunicationService.ConnectionState == ConnectionState.Connected)
                {
                    // Start ftp service when we have successfully established a connection
                    FTP_Manager.StartFTP_Server(_plcCommunicationService.CurrentConnectionConfiguration.ConnectionAddress);

                    // The busy dialog only exists after ShowTryConnectionDialog has run at least
                    // once, hence the null check.
                    if (_connectBusyDialogViewModel != null)
                        _connectBusyDialogViewModel.FireCompleted();
                } else
                {
                    //Toggles to be false at a diconnect
                    ControlWriteAccess = false;

                }
                
            }

            /// <summary>
            /// Event Handler for the plc communication service. Gets invoked if a connection could not established.
            /// Updates the copy of the connection state in this service.
            /// </summary>
            /// <param name="sender">Unused</param>
            /// <param name="connectionErrorType">The new ConnectionState as Enum.</param>
            private void PlcCommunicationServiceOnConnectionError(object sender, ConnectionErrorType connectionErrorType)
            {
                // The busy dialog is closed before the failure message is shown.
                _connectBusyDialogViewModel.FireCompleted();
                ShowConnectionFailedDialog();
            }

            private void TeachArea3dVisibleChangedEventHandler(bool b)
            {
                _cadViewVisible = b;
                // This recomputes the same rule as SelectedProjectChanged, so the order in which
                // the two events arrive does not matter.
                Teach3dAreaVisible = _cadViewVisible && _currentSelectedProject != null;
            }

            private void CadTeachPositionFinishedHandler(bool b)
            {
                // The event payload is ignored; any finish notification re-enables teaching.
                CadTeachActive = false;
            }

            private void WaitForApplicationShutdown()
            {
                // Finalize runs before Disconnect. FinishedTask comes last so the shutdown service
                // is only told the task is done after both controller calls have returned.
                _plcCommunicationService.Finalize();
                _plcCommunicationService.Disconnect();
                _applicationShutdownTasksService.FinishedTask();
            }

        }
    }
}
