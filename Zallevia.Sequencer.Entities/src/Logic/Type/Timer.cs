/*
 * A named argument holding a short Value. The Name and Value setters each raise ArgumentChange
 * with the matching tag on every assignment.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Timer : IArgumentType
    {
        private string _name;
        private short _value;
        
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
        public int Index { get; }
        /// <summary>
        /// The short range is -32768 to 32767. An int must be cast, and in an unchecked context
        /// 40000 wraps to -25536. No unit is applied here.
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

        /// <summary>
        /// Value starts at 0. The Name setter raises nothing because nothing can have subscribed
        /// yet.
        /// </summary>
        public Timer(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            Name = name;
            Id = id;
            Index = index;

            ArgumentTypes = argumentTypes;
        }
    }
}
