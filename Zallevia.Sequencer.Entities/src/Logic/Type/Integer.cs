/*
 * Holds a named short argument. A change of Name or Value raises ArgumentChange with the matching
 * kind, and a holding ResourceType forwards that as an Update. Id and Index are set once in the
 * constructor.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Integer : IArgumentType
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

        private short _value;

        /// <summary>
        /// As a short, Value runs from -32768 to 32767. Each set raises a Value change, even when
        /// the value stays the same.
        /// </summary>
        public short Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        public Integer(string name, ArgumentTypes argumentTypes, int id, int index)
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
