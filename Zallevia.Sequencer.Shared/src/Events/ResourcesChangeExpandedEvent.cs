/*
 * Prism pub-sub event passing a bool expanded state for resources.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class ResourcesChangeExpandedEvent : PubSubEvent<bool>
    {
    }
}
