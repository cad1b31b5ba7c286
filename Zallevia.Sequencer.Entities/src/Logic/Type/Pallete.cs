/*
 * A named argument grouping twelve numeric settings: a short Row and Column, and doubles for
 * DeltaX, DeltaY, X, Y, Z, Vel, Acc, Dec, ZClearance and R. Every setter stores its value and then
 * raises ArgumentChange, tagged Name for the name and Value for the other twelve. Filling in the
 * whole object after construction therefore fires thirteen events. Handlers receive no property
 * name, so they must reread whatever they need.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic.Type
{
    public class Pallete : IArgumentType
    {
        /// <summary>
        /// These backing fields let each setter notify after storing. The setters do no validation
        /// and never compare with the old value, so repeated assignments still notify.
        /// </summary>
        private string _name;
        private short _row;
        private short _column;
        private double _deltaX;
        private double _deltaY;
        private double _x;
        private double _y;
        private double _z;
        private double _vel;
        private double _acc;
        private double _dec;
        private double _zClearance;
        private double _r;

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
        /// Row and Column are short, so they hold -32768 to 32767. An int such as 40000 needs an
        /// explicit cast, and in an unchecked context it becomes -25536.
        /// </summary>
        public short Row
        {
            get { return _row; }
            set
            {
                _row = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
        public short Column
        {
            get { return _column; }
            set
            {
                _column = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
        /// <summary>
        /// Neither delta setter checks the sign or any relation to Row and Column; each value is
        /// stored independently.
        /// </summary>
        public double DeltaX
        {
            get { return _deltaX; }
            set
            {
                _deltaX = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
        public double DeltaY
        {
            get { return _deltaY; }
            set
            {
                _deltaY = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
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
        public double Vel
        {
            get { return _vel; }
            set
            {
                _vel = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
        public double Acc
        {
            get { return _acc; }
            set
            {
                _acc = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }
        public double Dec
        {
            get { return _dec; }
            set
            {
                _dec = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        /// <summary>
        /// ZClearance and R behave like the other coordinates: each value is stored as given and
        /// reported only as a Value change.
        /// </summary>
        public double ZClearance
        {
            get { return _zClearance; }
            set
            {
                _zClearance = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        public double R
        {
            get { return _r; }
            set
            {
                _r = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs { ChangeType = ArgumentChangeType.Value });
            }
        }

        /// <summary>
        /// Only Name is set here, so Row, Column and all the doubles start at 0 until assigned. The
        /// caller passes ArgumentTypes rather than the class fixing it, so the caller decides which
        /// kind this object reports.
        /// </summary>
        public Pallete(string name, ArgumentTypes argumentTypes, int id, int index)
        {
            // This goes through the setter, but no handler can exist yet, so no event is raised
            // during construction.
            Name = name;
            Id = id;
            Index = index;

            ArgumentTypes = argumentTypes;
        }
    }
}
