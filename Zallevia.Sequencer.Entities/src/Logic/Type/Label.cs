/*
 * A named argument with no value of its own. Id, Index and ArgumentTypes are fixed at
 * construction. Only Name and HasErrorHint can change, and only assigning Name raises
 * ArgumentChange, tagged Name.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Label : IArgumentType
    {
        private string _name;
        public bool HasErrorHint { get; set; }

        public event EventHandler<ArgumentChangeEventArgs> ArgumentChange;

        public ArgumentTypes ArgumentTypes { get; }

        public string Name
        {
            get { return _name; }
            // Raises the event on every assignment, even when the new name equals the old one.
            set
            {
                _name = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Name});
            }
        }
        public int Id { get; }
        public int Index { get; }

        public Label(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            Name = name;
            Id = id;
            Index = index;

            ArgumentTypes = argumentTypes;
        }
    }
}
