/*
 * Holds a named argument with a text Path. Setting Name raises ArgumentChange with kind Name, and
 * setting Path raises it with kind Value, which a holding ResourceType forwards as an Update. Id
 * and Index are set once in the constructor.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Cnc : IArgumentType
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

        public Cnc(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            // Name is set through its setter, but no handler can be attached yet, so no event is
            // raised during construction.
            Name = name;
            ArgumentTypes = argumentTypes;
            Id = id;
            Index = index;
        }

        private string _path;

        public string Path
        {
            get { return _path; }
            // The event is raised on every set, even when the new path equals the old one.
            set
            {
                _path = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
    }
}
