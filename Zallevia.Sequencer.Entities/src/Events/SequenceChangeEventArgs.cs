/*
 * Event data that pairs a kind of list change with the SequenceLine it concerns.
 */
using Zallevia.Sequencer.Entities.ProgramElements;

namespace Zallevia.Sequencer.Entities.Events
{
    public class SequenceChangeEventArgs
    {
        public ListChangeType ChangeType { get; set; }
        public SequenceLine SequenceLine { get; set; }
    }
}
