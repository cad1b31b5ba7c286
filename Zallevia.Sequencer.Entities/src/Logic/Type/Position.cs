/*
 * A named argument holding a point as X, Y and Z plus Vel, Acc and Dec, all doubles. Each setter
 * stores its value and raises ArgumentChange, tagged Name for the name and Value for the six
 * numbers, even when the value is unchanged. Setting all six numbers in turn fires six Value
 * events, and each one is seen before the later fields are assigned.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Position : IArgumentType
    {
        private string _name;
        private double _x;
        private double _y;
        private double _z;
        private double _vel;
        private double _acc;
        private double _dec;

        public bool HasErrorHint { get; set; }
        /// <summary>
        /// Handlers get only the kind of change. A handler running partway through an update may
        /// see a new X while Y and Z still hold old values.
        /// </summary>
        public event EventHandler<ArgumentChangeEventArgs> ArgumentChange;

        public ArgumentTypes ArgumentTypes { get; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Name});
            }
        }
        public int Id { get; }
        public int Index { get; }
        /// <summary>
        /// Accepts any double, including negative values or NaN, with no range check.
        /// </summary>
        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Value});
            }
        }
        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Value});
            }
        }
        public double Z
        {
            get { return _z; }
            set
            {
                _z = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Value});
            }
        }
        public double Vel
        {
            get { return _vel; }
            set
            {
                _vel = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Value});
            }
        }
        public double Acc
        {
            get { return _acc; }
            set
            {
                _acc = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Value});
            }
        }
        public double Dec
        {
            get { return _dec; }
            set
            {
                _dec = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs {ChangeType = ArgumentChangeType.Value});
            }
        }

        /// <summary>
        /// Only Name is set, so the six doubles start at 0. No handler can be attached during
        /// construction, so the Name setter raises nothing here. ArgumentTypes comes from the
        /// caller rather than being fixed to Position.
        /// </summary>
        public Position(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            Name = name;
            Id = id;
            Index = index;
            ArgumentTypes = argumentTypes;
        }
    }
}
