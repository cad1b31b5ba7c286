/*
 * Keeps at most one ValueResourceType per argument type, and only for Input and Output.
 * GetArguments turns a type name into an enum value and looks the stored table up. It reports the
 * outcome as an EntitiesErrors code.
 */
using System;
using System.Collections.Generic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Errors;


namespace Zallevia.Sequencer.Entities.Logic
{
    public class ValueResourceTable
    {
        /// <summary>
        /// Keyed by the stored table's own Types value, so a lookup by name finds whichever table
        /// was registered for that type.
        /// </summary>
        private readonly Dictionary<ArgumentTypes, ValueResourceType> _dictionaryValueResourceTypes;

        public ValueResourceTable()
        {
            _dictionaryValueResourceTypes = new Dictionary<ArgumentTypes, ValueResourceType>();
        }

        public void SetArgument(ValueResourceType inputValueResourceType)
        {
            // Registering a second Input or Output table makes Dictionary.Add throw
            // ArgumentException. The other listed types are ignored, and a type not listed, such
            // as Cnc, throws ArgumentOutOfRangeException.
            switch (inputValueResourceType.Types)
            {
                case ArgumentTypes.Input:
                    _dictionaryValueResourceTypes.Add(inputValueResourceType.Types, inputValueResourceType);
                    break;
                case ArgumentTypes.Output:
                    _dictionaryValueResourceTypes.Add(inputValueResourceType.Types, inputValueResourceType);
                    break;
                //Ignore all other types for now.
                case ArgumentTypes.Label:
                case ArgumentTypes.Flag:
                case ArgumentTypes.Integer:
                case ArgumentTypes.Real:
                case ArgumentTypes.Timer:
                case ArgumentTypes.Position:
                case ArgumentTypes.Program:
                case ArgumentTypes.Offset:
                case ArgumentTypes.Pallete:
                case ArgumentTypes.Command:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        public EntitiesErrors GetArguments(string name, out ValueResourceType valueResourceType)
        {
            valueResourceType = null;

            ArgumentTypes inputArgumentType;

            // Parsing ignores case, so "input" and "Input" both find the Input table. Text that
            // names no member returns StringFalschUmgewandelt with a null table.
            if (!Enum.TryParse(name, true, out inputArgumentType))
            {
                return EntitiesErrors.StringFalschUmgewandelt;
            }

            // A valid type with no stored table, such as Flag, returns IndexNichtVergeben.
            if (!_dictionaryValueResourceTypes.ContainsKey(inputArgumentType))
            {
                return EntitiesErrors.IndexNichtVergeben;
            }

            _dictionaryValueResourceTypes.TryGetValue(inputArgumentType, out valueResourceType);

            return EntitiesErrors.NoError;


        }
    }
}
