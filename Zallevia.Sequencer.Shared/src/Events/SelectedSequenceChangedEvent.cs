/*
 * Prism pub-sub event publishing the newly selected Sequence to subscribers.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class SelectedSequenceChangedEvent : PubSubEvent<Sequence>
    {
    }
}
