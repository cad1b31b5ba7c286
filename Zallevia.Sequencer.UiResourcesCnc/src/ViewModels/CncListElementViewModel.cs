/*
 * Wraps one Cnc model as a row in the CNC list, passing Name and Path edits straight through to
 * the model and raising change notifications. Each row keeps its own 1-based DisplayIndex, set by
 * the owning list, apart from the model's Index. It also owns a dialog service that lets the user
 * pick a .cnc file for the row's path.
 */
using System.Windows;
using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.Entities.Logic.Type;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiResourcesCnc.ViewModels
{
    public class CncListElementViewModel : BindableBase
    {
        #region Fields
        private int _displayIndex;
        private readonly Cnc _model;
        private readonly IDialogService _zalleviaDialogService;
        #endregion

        #region Properties
        public Cnc Model
        {
            get { return _model; }
        }

        public int Index
        {
            get { return _model.Index; }
        }
        /// <summary>
        /// Position shown to the user, starting at 1; the owning list renumbers it after adds and
        /// deletes, while Index stays the model's own value.
        /// </summary>
        public int DisplayIndex
        {
            get
            {
                return _displayIndex;
            }
            set { SetProperty(ref _displayIndex, value); }
        }
        public string Name
        {
            get { return _model.Name; }
            set
            {
                // Blank or whitespace names are ignored, leaving the model name unchanged and
                // raising no notification.
                if (string.IsNullOrWhiteSpace(value)) return;
                if (_model.Name == value) return;
                _model.Name = value;
                OnPropertyChanged();
            }
        }
        public string FilePath
        {
            get
            {
                // An empty or null path is shown as "-", but the setter compares against the raw
                // model path.
                if(!string.IsNullOrEmpty(_model.Path))
                    return _model.Path;
                return "-";
            }
            set
            {
                if(_model.Path == value) return;
                _model.Path = value;
                OnPropertyChanged();
            }
        }
        public DelegateCommand SelectPathCommand { get; set; }
        #endregion


        public CncListElementViewModel(Cnc model, int displayIndex)
        {
            _model = model;
            _displayIndex = displayIndex;
            SelectPathCommand = new DelegateCommand(SelectPathCommandExecute);

            // The owner is null when the main window is unset or is not an ZalleviaMainWindow.
            var owner = Application.Current.MainWindow as ZalleviaMainWindow;
            // Each row creates its own dialog service, registered with the main window as owner
            // when one is available.
            _zalleviaDialogService = new ZalleviaDialogService();
            _zalleviaDialogService.RegisterPotentialOwner(owner);
        }

        /// <summary>
        /// Re-raises notifications so bindings reread values that may have changed in the model
        /// outside these setters.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged("ValueIndex");
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(DisplayIndex));
        }
        private async void SelectPathCommandExecute()
        {
            var vm = new FileDialogViewModel { Title = "Select cnc", InitialDirectory = "c", Filter = "CNC (*.cnc)|*.cnc", CheckFileExists = true, CheckPathExists = true };
            var result = await _zalleviaDialogService.ShowOpenFileDialogAsync(vm);
            // The path changes only when the dialog returns OK; cancelling leaves the model
            // untouched.
            if(result == DialogResult.OK)
                FilePath = vm.FileName;
        }
    }
}
