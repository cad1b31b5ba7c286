namespace Zallevia.Sequencer.UiDialogUpload.ViewModels
{
    /// <summary>
    /// One entry of the upload selection; the same instance is shared by the selection,
    /// confirmation and upload steps.
    /// </summary>
    public class ProjectUploadInfo
    {
        /// <summary>
        /// Project to upload
        /// </summary>
        public Entities.ProgramElements.Project ProjectDefinition { get; set; }

        /// <summary>
        /// Upload name different from the projects name
        /// </summary>
        public string UploadName { get; set; }

        /// <summary>
        /// True if a project with this name is already on the plc
        /// </summary>
        public bool IsOverriding { get; set; }

        /// <summary>
        /// True if a project is marked as to  skip during the upload
        /// </summary>
        public bool Skip { get; set; }
    }
}
