/*
 * Keeps the offset editor in step with the selected project. On each SelectedProjectChangedEvent
 * it looks up the Offset entry in the project's coordinate table and passes it to the single
 * element view model it owns.
 */
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiOffsetTable.ViewModels
{
    public class OffsetTableViewModel : BindableBase
    {
        private IEventAggregator _eventAggregator;
        //services
        private readonly IProjectService _projectService;

        private Project _selectedProject;
        private CoordinateTable _selectedProjectCoordinateTable;
        private CoordinateType _coordinateType;

       public CoordinateTableElementViewModel CoordinateTableViewModel { get; set; }

        public OffsetTableViewModel(IEventAggregator eventAggregator,

            IProjectService projectService)
        {
            _projectService = projectService;
            _eventAggregator = eventAggregator;

            // Created once and reused; project changes only call Update on it, so the view keeps
            // binding to the same instance.
            CoordinateTableViewModel = new CoordinateTableElementViewModel();

            //Subscribe to Events
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(SelectedProjectChangedHandler);

        }


        private void SelectedProjectChangedHandler(Project project)
        {
            RecreateViewModel(project);
        }


        /// <summary>
        /// With a null project the fields are left unchanged, so the element is updated again with
        /// the previous project's Offset entry, or with null if no project has been selected yet.
        /// </summary>
        private void RecreateViewModel(Project selectedProject)
        {
            if (selectedProject != null)
            {
                _selectedProject = selectedProject;
                _selectedProjectCoordinateTable = _selectedProject.CoordinateTable;
                var argumentOutTypestring = CoordinateTypes.Offset.ToString();
                // The Offset entry is requested by its enum name; the result comes back in the out
                // field.
                _selectedProjectCoordinateTable.GetArguments(argumentOutTypestring, out _coordinateType);
            }
            //else is can be still null.
            CoordinateTableViewModel.Update(_coordinateType);
        }
    }
}
