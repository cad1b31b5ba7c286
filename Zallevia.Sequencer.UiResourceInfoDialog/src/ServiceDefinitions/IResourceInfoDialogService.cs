/*
 * Contract for opening the resource info dialog for a project and argument type, and for
 * refreshing it while it is open.
 */
using Zallevia.Sequencer.Entities;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;

namespace Zallevia.Sequencer.UiResourceInfoDialog.ServiceDefinitions
{
    public interface IResourceInfoDialogService
    {
        void UpdateInfoDialog(Project selectedProject, ArgumentTypes resourceType);
        void ShowInfoDialog(Project selectedProject, ArgumentTypes resourceType);
    }
}
