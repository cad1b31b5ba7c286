/*
 * Keeps the open projects in a list that is locked on each access and handed out only as snapshot
 * copies. ProjectListChanged is raised after each add or delete, outside the lock.
 */
using System;
using System.Collections.Generic;
using Zallevia.Sequencer.Entities.Events;

namespace Zallevia.Sequencer.Entities.ProgramElements
{
    public class ProjectList
    {
        readonly List<Project> _projects;
        public event EventHandler<ProjectListChangeEventArgs> ProjectListChanged;

        public IEnumerable<Project> Projects
        {
            get
            {
                lock (_projects)
                {
                    // A copy, so callers can iterate while projects are added or removed.
                    return new List<Project>(_projects);
                }
            }
        }

        public ProjectList()
        {
            _projects = new List<Project>();
        }

        public void AddProject(Project project)
        {
            lock (_projects)
            {
                _projects.Add(project);
            }

            FireListUpdated(ListChangeType.Added, project);
        }

        public void DeleteProject(Project project)
        {
            lock (_projects)
            {
                // Remove returns false for a project not in the list, but the Deleted event below
                // is raised either way.
                _projects.Remove(project);
            }

            FireListUpdated(ListChangeType.Deleted, project);
        }

        private void FireListUpdated(ListChangeType changeType, Project project)
        {
            ProjectListChanged?.Invoke(this, new ProjectListChangeEventArgs { ChangeType = changeType, Project = project });
        }
    }
}
