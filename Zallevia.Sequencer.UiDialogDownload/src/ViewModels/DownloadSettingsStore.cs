using System.Collections.Generic;
using Zallevia.Sequencer.Entities.ProgramElements;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    /// <summary>
    /// This class stores the settings for the download
    /// </summary>
    public class DownloadSettingsStore
    {
        /// <summary>
        /// Projects to download
        /// </summary>
        public List<Project> SelectedProjects { get; set; }

        /// <summary>
        /// Folder the projects are stored in
        /// </summary>
        public string DestinationPath { get; set; }

        /// <summary>
        /// Handling of projects whose name already exists in the destination folder
        /// </summary>
        public OverrideSettings OverrideSettings { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadSettingsStore()
        {
            // Persist clears and refills this same list, so holders of it see the update.
            SelectedProjects = new List<Project>();
            OverrideSettings = new OverrideSettings()
            {
                OverrideType = OverrideType.OverrideAll,
                CustomOverrideSettings = new Dictionary<string, CustomOverrideSetting>()
            };
        }
    }
}
