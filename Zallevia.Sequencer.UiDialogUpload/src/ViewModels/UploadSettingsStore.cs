using System.Collections.Generic;

namespace Zallevia.Sequencer.UiDialogUpload.ViewModels
{
    /// <summary>
    /// This class stores the settings for the upload
    /// </summary>
    public class UploadSettingsStore
    {
        /// <summary>
        /// Collection of lists to upload
        /// </summary>
        public List<ProjectUploadInfo> SelectedProjects { get; set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public UploadSettingsStore()
        {
            // Starts empty; Persist clears and refills this same list, so holders of it see the
            // update.
            SelectedProjects = new List<ProjectUploadInfo>();
        }
    }
}
