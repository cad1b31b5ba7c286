/*
 * A typed X, Y, Z coordinate whose setters store the value and then raise ArgumentChange with
 * ChangeType Value, which CoordinateTable passes on as ResourceUpdate.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic
{
    public class CoordinateType
    {
        private double _x;
        private double _y;
        private double _z;
        /// <summary>
        /// A plain flag; setting it raises no ArgumentChange.
        /// </summary>
        public bool HasErrorHint { get; set; }
        public event EventHandler<ArgumentChangeEventArgs> ArgumentChange;
        public CoordinateTypes Types { get; set; }
        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                ArgumentChange?.Invoke(this, new ArgumentChangeEventArgs{ChangeType = ArgumentChangeType.Value});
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

        public CoordinateType(string type, double x, double y, double z)
        {
            CoordinateTypes t;
            // The parse result is ignored, so an unknown type string leaves Types at the enum's
            // default value instead of failing.
            Enum.TryParse(type, true, out t);
            Types = t;
            // These setters raise ArgumentChange, but no handler can be attached yet during
            // construction, so nothing is delivered.
            X = x;
            Y = y;
            Z = z;
        }
    }
}
