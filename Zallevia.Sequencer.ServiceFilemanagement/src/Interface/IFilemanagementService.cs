/*
 * Declares the sequencer's file operations: creating, opening, saving and deleting projects
 * locally, and reading, uploading, downloading and deleting them on a PLC addressed by IP. Every
 * method returns a FileManagementErrors code, and those that produce projects hand them back
 * through out parameters.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using System.Collections.Generic;
using Zallevia.Sequencer.Errors;

namespace Zallevia.Sequencer.ServiceFilemanagement.Interface
{
    public interface IFilemanagementService
    {
        FileManagementErrors CreateNewFileLocal(string path, string projectName, out Project project);
        FileManagementErrors CreateNewFileFtp(string ip, string projectName, out Project project);
        /// <summary>
        /// On success the list holds the project read from the .fcz in the server's app path, if any.
        /// </summary>
        FileManagementErrors GetPlcProjectList(string ip, out List<Project> projects);
        /// <summary>
        /// overwriteFlag defaults to true, so a call that leaves it out may replace an existing
        /// file at path.
        /// </summary>
        FileManagementErrors SaveFile(string path, Project project, bool overwriteFlag = true);
        FileManagementErrors DeleteFile(string path);
        FileManagementErrors UploadFileToPlc(string ip, Project project, string uploadName = null);
        FileManagementErrors DownloadFileToPc(string ip, string path);
        FileManagementErrors UploadFilesToPlc(string ip, List<Project> project);
        FileManagementErrors OpenFile(string path, out Project project);
        FileManagementErrors DeleteFileOnPlc(string ip, Project project);
        FileManagementErrors DeleteFilesOnPlc(string ip, List<Project> project);
    }
}
