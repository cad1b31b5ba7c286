/*
 * Prism pub-sub event passing a bool expanded state for selection.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class SelectionChangeExpandedEvent : PubSubEvent<bool>
    {
    }
}
