/*
 * Lets ArgumentChange notifications tell a rename apart from a value edit.
 */
namespace Zallevia.Sequencer.Entities.Events
{
    public enum ArgumentChangeType
    {
        Name,
        Value
    }
}
