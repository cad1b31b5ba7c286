/*
 * Prism pub-sub event whose payload is an ArgumentTypes value.
 */
using Zallevia.Sequencer.Entities.Logic.Enums;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class AddResourceEvent : PubSubEvent<ArgumentTypes>
    {
    }
}
