/*
 * Prism pub-sub event carrying an ArgumentTypes value to show info for.
 */
using Zallevia.Sequencer.Entities.Logic.Enums;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class ShowInfoEvent : PubSubEvent<ArgumentTypes>
    {
    }
}
