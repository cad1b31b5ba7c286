/*
 * Event data that pairs a kind of list change with the Sequence it concerns.
 */
using Zallevia.Sequencer.Entities.ProgramElements;

namespace Zallevia.Sequencer.Entities.Events
{
    public class ProjectChangeEventArgs
    {
        public ListChangeType ChangeType { get; set; }
        public Sequence Sequence { get; set; }
    }
}
