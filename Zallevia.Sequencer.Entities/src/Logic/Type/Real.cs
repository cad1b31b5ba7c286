/*
 * A named argument holding a single float Value. Setting Name or Value raises ArgumentChange with
 * the matching tag.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Real : IArgumentType
    {
        private string _name;
        private float _value;
        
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
        /// Stored as float, so a double must be cast and keeps only about seven significant digits.
        /// For example, 0.1 is stored as about 0.100000001, and 123456789.0 becomes 123456792.
        /// </summary>
        public float Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        /// <summary>
        /// Value starts at 0. Name is assigned before any handler could subscribe.
        /// </summary>
        public Real(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            Name = name;
            Id = id;
            Index = index;

            ArgumentTypes = argumentTypes;
        }
    }
}
