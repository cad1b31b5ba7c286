/*
 * Prism pub-sub event whose subscribers receive a single bool payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class EnableTabsAsideTestChangedEvent : PubSubEvent<bool>
    {
    }
}
