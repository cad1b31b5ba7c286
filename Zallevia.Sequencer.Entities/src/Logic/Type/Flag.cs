/*
 * Holds a named bool argument. A change of Name or Value raises ArgumentChange with the matching
 * kind, and a holding ResourceType forwards that as an Update. Id and Index are set once in the
 * constructor.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Flag : IArgumentType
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

        private bool _value;

        /// <summary>
        /// Every set raises a Value change, even when the same bool is written again.
        /// </summary>
        public bool Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        public Flag(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            // Name is set through its setter before any handler exists, so creation raises no
            // event.
            Name = name;
            Id = id;
            Index = index;
            ArgumentTypes = argumentTypes;
        }
    }
}
