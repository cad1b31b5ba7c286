/*
 * Prism pub-sub event passing a bool visibility state for the 3D teach area.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class Teach3dAreaVisibleChangedEvent : PubSubEvent<bool>
    {
    }
}
