/*
 * Holds a named input argument whose Index can be changed from inside the assembly.
 * ResourceType.SetNewIndex uses that setter when it moves an input to another slot. Only a Name
 * change raises ArgumentChange, which a holding table forwards as an Update.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Input : IArgumentType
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
        // ReSharper disable once MemberCanBePrivate.Global
        public int Index { get; internal set; }

        public Input(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            // Name goes through its setter here, but no handler is attached yet, so no event is
            // raised.
            Name = name;
            Id = id;
            Index = index;
            ArgumentTypes = argumentTypes;
        }
    }
}
