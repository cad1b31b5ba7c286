/*
 * Event data that pairs a kind of list change with the Project it concerns.
 */
using Zallevia.Sequencer.Entities.ProgramElements;

namespace Zallevia.Sequencer.Entities.Events
{
    public class ProjectListChangeEventArgs
    {
        public ListChangeType ChangeType { get; set; }
        public Project Project { get; set; }
    }
}
