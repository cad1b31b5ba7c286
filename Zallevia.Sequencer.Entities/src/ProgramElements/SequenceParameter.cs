/*
 * Holds one value of a sequence line as text, together with the command and the resource argument
 * it belongs to, and keeps ValueIsOk in step with the argument's kind. Writing Value or
 * ArgumentType runs CheckValue again, which parses the text according to the kind. The
 * CommandType, ArgumentType and Value setters raise the internal ValueChanged event, which
 * SequenceLine passes on as a line change. GetType supplies a format hint text for the current
 * argument kind.
 */
using System;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.ProgramElements
{
    public class SequenceParameter
    {
        private CommandType _commandType;
        private IArgumentType _argumentType;
        private string _value;
        internal event EventHandler ValueChanged;

        public CommandType CommandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                // Raised before the value is stored, so a handler still reads the old command
                // type.
                ValueChanged?.Invoke(this, null);
                _commandType = value;
            }
        }

        public IArgumentType ArgumentType
        {
            get
            {
                return _argumentType;
            }
            set
            {
                // Changing the argument rechecks the current Value, so ValueIsOk follows the new
                // argument.
                ValueChanged?.Invoke(this, null);
                _argumentType = value;
                // Value itself is kept; only its validity is worked out again.
                CheckValue(_value);
            }
        }

        public bool HasValue { get; set; }
        public bool ValueIsOk { get; private set; }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // The check runs before the value is stored and the event after, so handlers read
                // the new text together with its ValueIsOk.
                CheckValue(value);
                _value = value;
                ValueChanged?.Invoke(this, null);
            }
        }

        public SequenceParameter(string value)
        {
            // ArgumentType is still null here, so a new parameter always starts with ValueIsOk
            // false.
            Value = value;
        }

        /// <summary>
        /// This hides object.GetType, so through a SequenceParameter reference callers get the hint
        /// string rather than a Type.
        /// </summary>
        public string GetType()
        {
            // A missing argument gives an empty hint, and so do kinds without a fixed text form.
            if (ArgumentType == null)
            {
                return "";
            }
            switch (ArgumentType.ArgumentTypes)
            {
                case ArgumentTypes.Label:
                    return "";
                case ArgumentTypes.Input:
                    return "true(1) or false(0)";
                case ArgumentTypes.Output:
                    return "true(1) or false(0)";
                case ArgumentTypes.Flag:
                    return "true(1) or false(0)";
                case ArgumentTypes.Integer:
                    return "1 or 2 or 3 ... ";
                case ArgumentTypes.Real:
                    return "1.2475 or 5.548456";
                case ArgumentTypes.Timer:
                    return "1 or 2 or 3 ... ";
                case ArgumentTypes.Position:
                    return "";
                case ArgumentTypes.Offset:
                    return "";
                case ArgumentTypes.Pallete:
                    return "";
                case ArgumentTypes.Program:
                    return "";
                case ArgumentTypes.Command:
                    return "";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void CheckValue(string value)
        {
            if (ArgumentType == null)
            {
                // Without an argument there is nothing to check against, so any text counts as
                // invalid.
                ValueIsOk = false;
                return;
            }

            switch (ArgumentType.ArgumentTypes)
            {
                case ArgumentTypes.Label:
                    ValueIsOk = true;
                    break;
                case ArgumentTypes.Input:
                    bool i;
                    // bool.TryParse accepts "true" or "false" in any case, so "True", "0" and "1"
                    // pass while "yes" or "2" fail.
                    ValueIsOk = bool.TryParse(value, out i) || value == "1" || value == "0";
                    break;
                case ArgumentTypes.Output:
                    bool o;
                    ValueIsOk = bool.TryParse(value, out o) || value == "1" || value == "0";
                    break;
                case ArgumentTypes.Flag:
                    bool fl;
                    ValueIsOk = bool.TryParse(value, out fl) || value == "1" || value == "0";
                    break;
                case ArgumentTypes.Integer:
                    short s;
                    // Limited to the short range: "32767" passes, while "40000" and "1.5" fail.
                    ValueIsOk = short.TryParse(value, out s);
                    break;
                case ArgumentTypes.Real:
                    float f;
                    // float.TryParse here follows the current culture's number format, so the
                    // accepted decimal separator depends on it.
                    ValueIsOk = float.TryParse(value, out f);
                    break;
                case ArgumentTypes.Timer:
                    short t;
                    ValueIsOk = short.TryParse(value, out t);
                    break;
                case ArgumentTypes.Position:
                    // Position and the kinds below accept any text, null included, as valid.
                    ValueIsOk = true;
                    break;
                case ArgumentTypes.Offset:
                    ValueIsOk = true;
                    break;
                case ArgumentTypes.Pallete:
                    ValueIsOk = true;
                    break;
                case ArgumentTypes.Program:
                    ValueIsOk = true;
                    break;
                case ArgumentTypes.Command:
                    ValueIsOk = true;
                    break;
                case ArgumentTypes.Cnc:
                    ValueIsOk = true;
                    break;
                default:
                    // A kind missing from this switch throws, so a new ArgumentTypes value needs a
                    // case here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
