/*
 * Tells list-change handlers whether an item was added, deleted or updated.
 */
namespace Zallevia.Sequencer.Entities.Events
{
    public enum ListChangeType
    {
        Added,
        Deleted,
        Update
    }
}
