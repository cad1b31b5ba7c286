/*
 * Prism pub-sub event passing the selected resource as an IArgumentType.
 */
using Zallevia.Sequencer.Entities.Interface;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
    public class SelectedResourceChanged : PubSubEvent<IArgumentType>
    {
    }
}
