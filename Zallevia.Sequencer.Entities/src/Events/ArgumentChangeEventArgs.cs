/*
 * Tells ArgumentChange handlers which part of an argument changed: its name or its value.
 */
namespace Zallevia.Sequencer.Entities.Events
{
    public class ArgumentChangeEventArgs
    {
        public ArgumentChangeType ChangeType { get; set; }
    }
}
