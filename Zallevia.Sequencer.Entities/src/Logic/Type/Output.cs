/*
 * A named argument that carries a single bool Value. The Name and Value setters each raise
 * ArgumentChange with the matching tag on every assignment.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Output : IArgumentType
    {
        private string _name;
        private bool _value;
        
        public bool HasErrorHint { get; set; }

        public event EventHandler<ArgumentChangeEventArgs> ArgumentChange;

        public ArgumentTypes ArgumentTypes { get; }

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
        /// <summary>
        /// Only code in this assembly can set this. Reassigning it raises no ArgumentChange, so
        /// subscribers are not told when the index changes.
        /// </summary>
        public int Index { get; internal set; }
        public bool Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        /// <summary>
        /// Value starts false. The Name assignment below fires no event because nothing can have
        /// subscribed yet.
        /// </summary>
        public Output(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            Name = name;
            Id = id;
            Index = index;

            ArgumentTypes = argumentTypes;
        }
    }
}
