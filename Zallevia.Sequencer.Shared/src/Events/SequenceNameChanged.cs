/*
 * Prism pub-sub event published with a Project instance as payload.
 */
using Zallevia.Sequencer.Entities.ProgramElements;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class SequenceNameChanged : PubSubEvent<Project>
    {
    }
}
