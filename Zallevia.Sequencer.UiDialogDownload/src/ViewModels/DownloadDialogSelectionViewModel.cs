using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.UiDialogDownload.ViewModels.Selection;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    /// <summary>
    /// View model for the selection step of the download dialog: the projects on the plc
    /// </summary>
    public class DownloadDialogSelectionViewModel : BindableBase
    {
        /// <summary>
        /// Store for all selections for the download
        /// </summary>
        private readonly DownloadSettingsStore _downloadSettingsStore;

        /// <summary>
        /// Dialog service for this viewmodel
        /// </summary>
        private ZalleviaDialogService _dialogService;

        /// <summary>
        /// One item per project on the plc
        /// </summary>
        public ObservableCollection<ProjectItem> Items { get; set; }

        /// <summary>
        /// True if at least one project is selected
        /// </summary>
        public bool HasSelected
        {
            get { return Items.Any(item => item.IsSelected == true); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="downloadSettingsStore"></param>
        public DownloadDialogSelectionViewModel(DownloadSettingsStore downloadSettingsStore)
        {
            _downloadSettingsStore = downloadSettingsStore;
            var owner = Application.Current.MainWindow as ZalleviaMainWindow;
            _dialogService = new ZalleviaDialogService();
            _dialogService.RegisterPotentialOwner(owner);

            Items = new ObservableCollection<ProjectItem>();
        }

        /// <summary>
        /// Moves the selected projects to the storage
        /// </summary>
        public void Persist()
        {
            _downloadSettingsStore.SelectedProjects.Clear();
            _downloadSettingsStore.SelectedProjects.AddRange(Items.Where(item => item.IsSelected == true).Select(item => item.Model));
        }

        /// <summary>
        /// Populates the items with the projects on the plc
        /// </summary>
        /// <returns>False if the plc could not be read</returns>
        public bool InitViewModel(DownloadHandler downloadHandler)
        {
            var plcContent = downloadHandler.GetPlcContent();

            // Check if no connection could be established
            if (plcContent == null)
            {
                _dialogService.ShowMessageDialogAsync("No connection could be established.", "Error", DialogButton.OK, DialogIcon.Error);
                return false;
            }

            Items.Clear();
            foreach (var project in plcContent)
            {
                var item = new ProjectItem(project) { Name = project.Name };
                item.IsSelectedChanged += (sender, args) => OnPropertyChanged("HasSelected");
                Items.Add(item);
            }
            return true;
        }
    }
}
