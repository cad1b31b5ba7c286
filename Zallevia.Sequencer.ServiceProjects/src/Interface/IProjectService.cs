/*
 * Declares the contract for a service that exposes a ProjectList and adds or removes Project
 * entries in it.
 */
using Zallevia.Sequencer.Entities.ProgramElements;

namespace Zallevia.Sequencer.ServiceProjects.Interface
{
    public interface IProjectService
    {
        ProjectList ProjectList { get; }

        void AddProject(Project project);
        void DeleteProject(Project project);
    }
}
