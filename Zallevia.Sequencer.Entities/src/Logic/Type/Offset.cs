/*
 * A named offset holding three double coordinates. Renaming raises ArgumentChange tagged Name, and
 * setting X, Y or Z raises it tagged Value, one event per axis, so updating all three fires three
 * events. Handlers learn only the kind of change, not which axis changed, so they must read the
 * properties back.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Offset : IArgumentType
    {
        private string _name;
        private double _x;
        private double _y;
        private double _z;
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
        /// Any double is stored as given, with no range or NaN check.
        /// </summary>
        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
        public double Z
        {
            get { return _z; }
            set
            {
                _z = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        public Offset(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            // Name goes through its setter, but no handler can be attached yet, so no event is
            // raised. X, Y and Z start at 0.
            Name = name;
            Id = id;
            Index = index;

            ArgumentTypes = argumentTypes;
        }
    }
}
