/*
 * A named argument with no value. Id, Index and ArgumentTypes are fixed at construction, and each
 * Name assignment raises ArgumentChange tagged Name.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Program : IArgumentType
    {
        private string _name;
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

        public Program(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            // This uses the Name setter, but the event has no subscribers yet, so nothing is
            // raised. The kind reported is whatever the caller passes.
            Name = name;
            Id = id;
            Index = index;

            ArgumentTypes = argumentTypes;
        }
    }
}
