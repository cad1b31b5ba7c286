/*
 * Holds at most one coordinate set per kind (hardware limits, software limits, offset), keyed by
 * the kind stored on each CoordinateType. Registering a set subscribes to its change event, so any
 * later X, Y or Z edit is raised again as the table's ResourceUpdate. Project listens to that
 * event to mark itself unsaved. Lookups by name go through GetArguments.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using System.Collections.Generic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Errors;

namespace Zallevia.Sequencer.Entities.Logic
{
    public class CoordinateTable
    {
        private readonly Dictionary<CoordinateTypes, CoordinateType> _dictionaryCoordinateTypes;
        public event EventHandler ResourceUpdate;

        public CoordinateTable()
        {
            _dictionaryCoordinateTypes = new Dictionary<CoordinateTypes, CoordinateType>();
        }

        public void SetArgument(CoordinateType coordinateType)
        {
            switch (coordinateType.Types)
            {
                case CoordinateTypes.HardwareLimits:
                    // Dictionary.Add throws on a second coordinate of the same kind.
                    _dictionaryCoordinateTypes.Add(coordinateType.Types, coordinateType);
                    break;
                case CoordinateTypes.SoftwareLimits:
                    _dictionaryCoordinateTypes.Add(coordinateType.Types, coordinateType);
                    break;
                case CoordinateTypes.Offset:
                    _dictionaryCoordinateTypes.Add(coordinateType.Types, coordinateType);
                    break;
                default:
                    // Kinds other than the three listed are rejected here, before the event
                    // subscription below.
                    throw new ArgumentOutOfRangeException();
            }
            coordinateType.ArgumentChange += OnArgumentChanged;
        }
        /// <summary>
        /// Gets an already existing argumentType.
        /// </summary>
        public EntitiesErrors GetArguments(string name, out CoordinateType coordinateType)
        {
            coordinateType = null;
            CoordinateTypes coordinateTypes;
            // The name is parsed ignoring case, so "offset" finds Offset; a string that names no
            // kind gives WrongArgTypeName and a null out value.
            if (!Enum.TryParse(name, true, out coordinateTypes))
            {
                return EntitiesErrors.WrongArgTypeName;
            }

            if (!_dictionaryCoordinateTypes.ContainsKey(coordinateTypes))
            {
                return EntitiesErrors.NoSuchArgTypeInTable;
            }

            _dictionaryCoordinateTypes.TryGetValue(coordinateTypes, out coordinateType);
            return EntitiesErrors.NoErrors;
        }

        private void OnArgumentChanged(object o, ArgumentChangeEventArgs e)
        {
            // The change details are dropped; listeners only learn that some coordinate changed.
            ResourceUpdate?.Invoke(this, EventArgs.Empty);
        }
    }
}
