/*
 * Two input paths drive this view model. The PLC service raises DataChangedEvent and
 * ConnectionStateChanged, and their handlers copy the changed PlcState value into a property and
 * refresh the Run and next-step visibility. The event aggregator delivers the selected project and
 * sequence, which decide whether RunCommand can execute. Output goes back through the same
 * service, either as whole operations (run, step, abort) or as single control word bits written
 * from property setters. The aggregator also carries a published flag saying whether the tabs
 * beside the test view may be enabled.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.Shared.Helper;
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Zallevia.Sequencer.UiTest.ViewModels
{
    /// <summary>
    /// Choosing Stepwise sets the StepMode control bit and choosing Continuous clears it, through
    /// SelectedRunMode.
    /// </summary>
    public enum RunMode
    {
        Stepwise = 0,
        Continuous = 1
    }

    /// <summary>
    /// Mirrors the PLC sequencer state into bindable properties, runs, steps and aborts the
    /// sequence selected in the selection pane, and writes the operator's other choices back as
    /// control word bits.
    /// </summary>
    public class TestViewModel : BindableBase
    {
        /// <summary>
        /// Both selections start as null and change only through the aggregator handlers;
        /// RunCommand stays disabled until both are non-null.
        /// </summary>
        private Project _selectedProject;
        private Sequence _selectedSequence;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPlcCommunicationService _plcCommunicationService;
        /// <summary>
        /// The current combobox entry; it is non-null once the constructor has run, and the
        /// visibility properties and ActivateNextStep read its Value.
        /// </summary>
        private Zallevia.Sequencer.Shared.Helper.ComboboxItemViewModel<RunMode> _runMode;

        /// <summary>
        /// Mirrors PlcState.IsRunningProgram, and is forced to false when the connection is lost.
        /// </summary>
        private bool _IsRunningSequence;
        public int CurrentProgramNum { get { return _currentProgramNum; } set { SetProperty(ref _currentProgramNum, value); } }
        public int CurrentStepNum { get { return _currentStepNum; } set { SetProperty(ref _currentStepNum, value); } }
        /// <summary>
        /// The status flags start false and change only when the matching PlcState change event
        /// arrives; the constructor does not read them.
        /// </summary>
        bool _statusReady;
        bool _statusBusy;
        bool _statusError;
        bool _statusDone;
        public bool StatusReady { get { return _statusReady; } set { SetProperty(ref _statusReady, value); } }
        public bool StatusBusy { get { return _statusBusy; } set { SetProperty(ref _statusBusy, value); } }
        public bool StatusError { get { return _statusError; } set { SetProperty(ref _statusError, value); } }
        public bool StatusDone { get { return _statusDone; } set { SetProperty(ref _statusDone, value); } }

        private int _currentProgramNum;
        private int _currentStepNum;
        private bool _isHalted;
        public bool IsHalted
        {
            get
            {
                return _isHalted;
            }
            set
            {
                // Halting sets the Stop control bit and continuing clears it. The PLC is
                // written before the local value changes.
                _plcCommunicationService.SetSequencerControlWordState(SequencerControlWord.Stop, value);
                SetProperty(ref _isHalted, value);
                OnPropertyChanged("IsNotHalted");
            }
        }
        public bool IsNotHalted => !_isHalted;

        private bool _controlRunActive;
        public bool ControlRunActive
        {
            get
            {
                return _controlRunActive;
            }
            set
            {
                SetProperty(ref _controlRunActive, value);
                // The Start bit always follows this property.
                _plcCommunicationService.SetSequencerControlWordState(SequencerControlWord.Start, _controlRunActive);
            }
        }

        private bool _controlAbortActive;
        public bool ControlAbortActive
        {
            get
            {
                return _controlAbortActive;
            }
            set
            {
                // As with Start, the Abort bit is written on every assignment, even when
                // SetProperty reports that the value did not change.
                SetProperty(ref _controlAbortActive, value);
                _plcCommunicationService.SetSequencerControlWordState(SequencerControlWord.Abort, _controlAbortActive);
            }
        }

        private bool _controlNextStepActive;
        public bool ControlNextStepActive
        {
            get
            {
                return _controlNextStepActive;
            }
            set
            {
                SetProperty(ref _controlNextStepActive, value);
                _plcCommunicationService.SetSequencerControlWordState(SequencerControlWord.ActivateNextStep, _controlNextStepActive);
            }
        }

        private bool _controlWriteAccess;
        public bool ControlWriteAccess
        {
            get
            {
                return _controlWriteAccess;
            }
            set
            {
                SetProperty(ref _controlWriteAccess, value);
                // ActivateNextStep is computed from this field, so bindings to it must be told to
                // refresh as well.
                OnPropertyChanged("ActivateNextStep");
            }
        }

        public bool ActivateNextStep
        {
            get
            {
                // True only while the PLC grants write access and Stepwise is selected; for
                // example, write access with Continuous gives false.
                return _controlWriteAccess && _runMode.Value == RunMode.Stepwise;
            }
            // Assigned values are discarded, so the getter's computed value always wins.
            set { }
        }

        public ICommand RunCommand { get; set; }
        public ICommand RunStepCommand { get; set; }
        public ICommand AbortCommand { get; set; }
        public ICommand HaltCommand { get; set; }
        public ICommand HaltContinueCommand { get; set; }

        /// <summary>
        /// Any state other than Connected counts as not connected; the connection handler raises
        /// the change notification for every state change.
        /// </summary>
        public bool NotConnected => _plcCommunicationService.ConnectionState != ConnectionState.Connected;

        public ObservableCollection<Zallevia.Sequencer.Shared.Helper.ComboboxItemViewModel<RunMode>> RunModes { get; set; }

        public Zallevia.Sequencer.Shared.Helper.ComboboxItemViewModel<RunMode> SelectedRunMode
        {
            get { return _runMode; }
            set
            {
                // SetProperty returns false for an unchanged value, so the StepMode bit is
                // written only on a real change. The notifications below fire either way. The
                // value must not be null, because Value is read here and in the visibility
                // properties.
                if (SetProperty(ref _runMode, value))
                {
                    _plcCommunicationService.SetSequencerControlWordState(SequencerControlWord.StepMode, _runMode.Value == RunMode.Stepwise);
                }
                OnPropertyChanged("IsRunVisible");
                OnPropertyChanged("IsRunNextStepVisible");
                OnPropertyChanged("ActivateNextStep");
            }
        }

        /// <summary>
        /// In Stepwise mode exactly one of Run and next-step is visible: Run before
        /// ProgramRunActive turns true, and next-step after it. In Continuous mode Run is always
        /// visible and next-step never is.
        /// </summary>
        public bool IsRunVisible => SelectedRunMode.Value == RunMode.Continuous
                || (SelectedRunMode.Value == RunMode.Stepwise && !_plcCommunicationService.PlcState.ProgramRunActive);
        public bool IsRunNextStepVisible => SelectedRunMode.Value == RunMode.Stepwise && _plcCommunicationService.PlcState.ProgramRunActive;

        public bool IsRunningSequence { get { return _IsRunningSequence; } set { SetProperty(ref _IsRunningSequence, value); } }

        /// <summary>
        /// The service must be assigned before anything else, because the SelectedRunMode setter
        /// called below writes to it.
        /// </summary>
        public TestViewModel(IEventAggregator eventAggregator, IPlcCommunicationService plcCommunicationService)
        {
            _eventAggregator = eventAggregator;
            _plcCommunicationService = plcCommunicationService;

            // These placeholders are replaced by the PLC's current counters at the end of the
            // constructor.
            CurrentProgramNum = 0;
            CurrentStepNum = 0;

            // The handlers are attached before the initial values are read, so a change that
            // arrives in between is still applied.
            _plcCommunicationService.PlcState.DataChangedEvent += PlcStateChangedEventHandler;

            _plcCommunicationService.ConnectionStateChanged += ConnectionStateServiceOnConnectionStateChanged;
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(SelectedProjectChangedHandler);
            _eventAggregator.GetEvent<SelectedSequenceChangedEvent>().Subscribe(SelectedSequenceChangedHandler);

            // Only Run has a CanExecute check; the other commands can always execute.
            RunCommand = new DelegateCommand(ExecuteRunCommand, CanExecuteRunCommand);
            RunStepCommand = new DelegateCommand(ExecuteRunStepCommand);
            AbortCommand = new DelegateCommand(ExecuteAbortCommand);
            HaltCommand = new DelegateCommand(ExecuteHaltCommand);
            HaltContinueCommand = new DelegateCommand(ExecuteHaltContinueCommand);

            // The collection must exist before SetupRunModes, which clears it and then fills it.
            RunModes = new ObservableCollection<ComboboxItemViewModel<RunMode>>();
            SetupRunModes();
            // This is Continuous, because SetupRunModes adds it first. Going through the setter
            // also writes the StepMode bit as false to the PLC at startup. It needs the
            // service assigned and the list filled beforehand.
            SelectedRunMode = RunModes.FirstOrDefault();

            IsRunningSequence = _plcCommunicationService.PlcState.IsRunningProgram;

            CurrentStepNum = _plcCommunicationService.PlcState.SequencerCurrentStepNumber;
            CurrentProgramNum = _plcCommunicationService.PlcState.SequencerCurrentProgramNumber;

        }

        /// <summary>
        /// Runs the selected sequence from its first line. Its program number is the one its
        /// PRG_NNNN file is written under: its place in the project, counted from 1.
        /// </summary>
        private void ExecuteRunCommand()
        {
            // ToList gives IndexOf a list to search. For example, the third sequence in the
            // project has index 2 and runs as program 3, starting at step 1, in stepwise mode if
            // Stepwise is selected.
            int programNumber = _selectedProject.Sequences.ToList().IndexOf(_selectedSequence) + 1;
            _plcCommunicationService.RunSequence(programNumber, 1, SelectedRunMode.Value == RunMode.Stepwise);
        }

        private bool CanExecuteRunCommand()
        {
            // Re-queried by the two selection handlers, so the Run button follows every project or
            // sequence change, including a change to null.
            return _selectedProject != null && _selectedSequence != null;
        }

        private void ExecuteAbortCommand()
        {
            _plcCommunicationService.AbortRunSequence();
        }

        private void ExecuteRunStepCommand()
        {
            _plcCommunicationService.RunSequenceStep();
        }

        /// <summary>
        /// Storing the selection and then raising CanExecuteChanged lets a null project disable Run
        /// at once.
        /// </summary>
        private void SelectedProjectChangedHandler(Project project)
        {
            _selectedProject = project;
            ((DelegateCommand)RunCommand).RaiseCanExecuteChanged();
        }

        private void SelectedSequenceChangedHandler(Sequence sequence)
        {
            _selectedSequence = sequence;
            ((DelegateCommand)RunCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Both halt commands go through IsHalted, so the Stop bit is written as well as the local
        /// flag.
        /// </summary>
        private void ExecuteHaltContinueCommand()
        {
            IsHalted = false;
        }

        private void ExecuteHaltCommand()
        {
            IsHalted = true;
        }

        /// <summary>
        /// Receives the new connection state; only losing the connection resets local state.
        /// </summary>
        private void ConnectionStateServiceOnConnectionStateChanged(object sender, ConnectionState eventArgs)
        {
            if (eventArgs != ConnectionState.Connected)
            {
                // Each setter also writes its bit through the service, so the Abort,
                // ActivateNextStep and Start bits are written as false along with the local flags.
                ControlAbortActive = false;
                ControlNextStepActive = false;
                ControlRunActive = false;
                IsRunningSequence = false;
                // Publishing true lets the tabs beside the test view be used again after the
                // connection drops.
                _eventAggregator.GetEvent<EnableTabsAsideTestChangedEvent>().Publish(true);
            }

            // Raised for every state, including a reconnect, so bindings to NotConnected always
            // update.
            OnPropertyChanged("NotConnected");
        }

        /// <summary>
        /// Each change type names one PlcState property; only that property is copied, and any
        /// change type not listed here only refreshes the visibility properties.
        /// </summary>
        private void PlcStateChangedEventHandler(object sender, PlcState.DataChangeType changeType)
        {
            switch (changeType)
            {
                case PlcState.DataChangeType.PropertySequencerCurrentProgramNumber:
                    CurrentProgramNum = _plcCommunicationService.PlcState.SequencerCurrentProgramNumber;
                    break;
                case PlcState.DataChangeType.PropertySequencerCurrentStepNumber:
                    CurrentStepNum = _plcCommunicationService.PlcState.SequencerCurrentStepNumber;
                    break;
                case PlcState.DataChangeType.PropertyIsRunningProgram:
                    IsRunningSequence = _plcCommunicationService.PlcState.IsRunningProgram;
                    break;
                case PlcState.DataChangeType.PropertySequencerBusy:
                    StatusBusy = _plcCommunicationService.PlcState.SequencerBusy;
                    // The tabs beside the test view are enabled only while the sequencer is not
                    // busy.
                    _eventAggregator.GetEvent<EnableTabsAsideTestChangedEvent>().Publish(!StatusBusy);
                    break;
                case PlcState.DataChangeType.PropertySequencerReady:
                    StatusReady = _plcCommunicationService.PlcState.SequencerReady;
                    break;
                case PlcState.DataChangeType.PropertySequencerError:
                    StatusError = _plcCommunicationService.PlcState.SequencerError;
                    break;
                case PlcState.DataChangeType.PropertySequencerDone:
                    StatusDone = _plcCommunicationService.PlcState.SequencerDone;
                    break;
                case PlcState.DataChangeType.PropertySequencerWriteAccess:
                    // Going through the property, rather than the field, also refreshes
                    // ActivateNextStep.
                    ControlWriteAccess = _plcCommunicationService.PlcState.SequencerWriteAccess;
                    break;
            }
            // Both visibility properties depend on ProgramRunActive, which has no case of its own,
            // so they are raised after every change type.
            OnPropertyChanged("IsRunVisible");
            OnPropertyChanged("IsRunNextStepVisible");
        }

        /// <summary>
        /// Clear makes repeat calls safe. The order of the two entries matters, because the
        /// constructor selects the first entry as the default.
        /// </summary>
        private void SetupRunModes()
        {
            RunModes.Clear();
            RunModes.Add(new Zallevia.Sequencer.Shared.Helper.ComboboxItemViewModel<RunMode>("Continuous", RunMode.Continuous));
            RunModes.Add(new Zallevia.Sequencer.Shared.Helper.ComboboxItemViewModel<RunMode>("Stepwise", RunMode.Stepwise));
        }
    }
}
