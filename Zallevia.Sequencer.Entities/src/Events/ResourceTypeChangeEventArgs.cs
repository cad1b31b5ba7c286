/*
 * Event data that pairs a kind of list change with an argument, held through IArgumentType.
 */
using Zallevia.Sequencer.Entities.Interface;

namespace Zallevia.Sequencer.Entities.Events
{
    public class ResourceTypeChangeEventArgs
    {
        public ListChangeType ChangeType { get; set; }
        public IArgumentType ArgumentType { get; set; }
    }
}
