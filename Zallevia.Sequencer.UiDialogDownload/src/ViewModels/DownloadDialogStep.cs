/*
 * Names the stages of the download dialog: selecting projects, general settings, and custom
 * override choices, in the order the members are declared.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.UiDialogDownload.ViewModels.Selection;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows;

namespace Zallevia.Sequencer.UiDialogDownload.ViewModels
{
    public enum DownloadDialogStep
    {
        Selection,
        Settings,
        CustomOverride
    }
}
