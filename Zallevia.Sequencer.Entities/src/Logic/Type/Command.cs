/*
 * Holds a named argument with no value, so only renaming it raises ArgumentChange, and a holding
 * ResourceType forwards that as an Update. Id and Index are set once in the constructor.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Command : IArgumentType
    {
        public bool HasErrorHint { get; set; }

        public event System.EventHandler<ArgumentChangeEventArgs> ArgumentChange;

        public ArgumentTypes ArgumentTypes { get; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Name });
            }
        }

        public int Id { get; }

        public int Index { get; }

        public Command(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            // Name goes through its setter, which raises nothing here because no handler can be
            // attached before construction ends.
            Name = name;
            Id = id;
            Index = index;
            ArgumentTypes = argumentTypes;
        }
    }
}
