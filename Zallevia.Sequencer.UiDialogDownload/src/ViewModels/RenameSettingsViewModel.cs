/*
 * Walks the projects selected in the DownloadSettingsStore to find those that cannot simply be
 * saved to the destination path, and asks for each whether to rename or override it. FindNext
 * probes each remaining project by saving it as Name + ".fcz" and stops at the first save that
 * reports an error. That project becomes the current item, with the header and NewName prefilled.
 * PersistSettings then saves it under the chosen name. InitViewModel must run before HasNext or
 * InitNext, and InitNext must set a current item before CanNext or PersistSettings.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.UiDialogDownload.ViewModels.Selection;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    public class RenameSettingsViewModel : BindableBase
    {
        private DownloadSettingsStore _downloadSettingsStore;
        private readonly DownloadHandler _downloadHandler;
        private IFilemanagementService _ftpFileHandler;

        private string _headerText;
        private string _newName;
        private bool _renameChoice;
        private bool _overrideChoice;

        private Project _currentItem;
        private List<Project> _allItems;

        public string HeaderText
        {
            get { return _headerText; }
            set { SetProperty(ref _headerText, value); }
        }

        public bool RenameChoice
        {
            get { return _renameChoice; }
            set { SetProperty(ref _renameChoice, value); }
        }

        public bool OverrideChoice
        {
            get { return _overrideChoice; }
            set { SetProperty(ref _overrideChoice, value); }
        }

        public string NewName
        {
            get { return _newName; }
            set { SetProperty(ref _newName, value); }
        }

        public RenameSettingsViewModel(DownloadHandler downloadHandler, IFilemanagementService fileManagementService)
        {
            _downloadHandler = downloadHandler;
            _ftpFileHandler = fileManagementService;
        }

        public bool HasNext()
        {
            // Runs the same probing saves as InitNext, so any remaining project that saves without
            // error is written by this call.
            return FindNext(_currentItem, _allItems) != null;
        }

        public void InitViewModel(DownloadSettingsStore downloadSettingsStore)
        {
            _downloadSettingsStore = downloadSettingsStore;
            _allItems = _downloadSettingsStore.SelectedProjects;
            // Null makes the next FindNext start scanning at index 0.
            _currentItem = null;
        }

        public void InitNext()
        {
            // Null when every remaining project saved without error. HeaderText and NewName then
            // keep their previous values.
            _currentItem = FindNext(_currentItem, _allItems);
            if (_currentItem == null)
                return;

            HeaderText = $"A project with the name {_currentItem.Name} already exists in the download path.";
            NewName = _currentItem.Name;
        }

        public bool CanNext()
        {
            // With rename chosen, Next is allowed only if the name was changed. For example,
            // project "A" with NewName "A" gives false. With override chosen, it is always true.
            return !RenameChoice || _currentItem.Name != NewName;
        }

        public void PersistSettings()
        {

            // Rename saves to NewName with the last argument false, as in the probe. Otherwise the
            // project is saved under its original name with true.
            if (RenameChoice)
            {
                _ftpFileHandler.SaveFile(System.IO.Path.Combine(_downloadSettingsStore.DestinationPath, NewName + ".fcz"), _currentItem, false);
            }
            else
            {
                _ftpFileHandler.SaveFile(System.IO.Path.Combine(_downloadSettingsStore.DestinationPath, _currentItem.Name + ".fcz"), _currentItem, true);
            }

        }

        private Project FindNext(Project currentItem, List<Project> programItems)
        {
            if (programItems == null)
            {
                return null;
            }

            // Scanning resumes just after the current item. A current item at index 2 starts at 3,
            // and one not in the list gives IndexOf -1 + 1 = 0.
            int idx = currentItem == null ? 0 : programItems.IndexOf(currentItem) + 1;
            if (idx < 0)
            {
                idx = 0;
            }

            while (idx < programItems.Count)
            {
                // A project that saves cleanly is written here and skipped. Any other result makes
                // it the next item needing a decision.
                if (_ftpFileHandler.SaveFile(System.IO.Path.Combine(_downloadSettingsStore.DestinationPath, programItems[idx].Name + ".fcz"), programItems[idx], false) != FileManagementErrors.NoError)
                {
                    return programItems[idx];
                }

                idx++;

            }
            return null;
        }

        /// <summary>
        /// Reports whether an earlier project in the list shares currentItem's name. The index
        /// comes from _allItems, and a null currentItem gives 0, so it returns false.
        /// </summary>
        private bool ProjectNameInPreviousItemInCollection(Project currentItem, List<Project> programItems)
        {
            var currIndex = currentItem == null ? 0 : _allItems.IndexOf(currentItem);
            for (var index = 0; index < currIndex; index++)
            {
                if (currentItem.Name == programItems[index].Name)
                    return true;
            }
            return false;
        }

    }
}
