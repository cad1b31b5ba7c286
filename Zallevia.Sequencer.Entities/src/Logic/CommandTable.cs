/*
 * Looks up which argument names and which commands belong to an instruction type, and which
 * argument names a command accepts, using three dictionaries handed in by the constructor. The
 * table only reads those dictionaries and never changes them, so it sees any change the owner
 * makes to them later. The two lookups by key return null for an unknown key. The filtered
 * GetCommands goes through all three steps: instruction type to commands, then each command to its
 * argument names, then a match against one argument name.
 */
using System.Collections.Generic;
using System.Linq;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic
{
    public class CommandTable
    {
        public Dictionary<InstructionTypes, List<string>> ArgumentDictionary { get; }
        public Dictionary<InstructionTypes, List<CommandType>> CommandDictionary { get; }
        public Dictionary<CommandType, List<string>> CommandArgumentDictionary { get; }

        /// <summary>
        /// Stores the three dictionaries as given, without copying them.
        /// </summary>
        public CommandTable(Dictionary<InstructionTypes, List<string>> argumentDictionary, Dictionary<InstructionTypes, List<CommandType>> commandDictionary, Dictionary<CommandType, List<string>> commandArgumentDictionary)
        {
            ArgumentDictionary = argumentDictionary;
            CommandDictionary = commandDictionary;
            CommandArgumentDictionary = commandArgumentDictionary;
        }

        public List<string> GetArguments(InstructionTypes instructionType)
        {
            // TryGetValue leaves outList null when the instruction type has no entry, so callers
            // get null, not an empty list.
            List<string> outList;
            ArgumentDictionary.TryGetValue(instructionType, out outList);
            return outList;
        }

        public List<string> GetArguments(CommandType commandType)
        {
            List<string> outList;
            CommandArgumentDictionary.TryGetValue(commandType, out outList);
            return outList;
        }

        public List<CommandType> GetCommands(InstructionTypes instructionType)
        {
            List<CommandType> commandList;
            CommandDictionary.TryGetValue(instructionType, out commandList);
            return commandList;
        }

        /// <summary>
        /// Keeps the commands of the instruction type whose argument list holds the given name,
        /// compared with ordinal string Equals. For example, if the type maps to [A, B], A accepts
        /// ["Input", "Flag"] and B accepts ["Timer"], then the argument "Flag" gives [A].
        /// </summary>
        public List<CommandType> GetCommands(InstructionTypes instructionTypes, string argument)
        {
            List<CommandType> outCommandList;
            CommandDictionary.TryGetValue(instructionTypes, out outCommandList);

            List<CommandType> outList = new List<CommandType>();

            // An unknown instruction type gives an empty list here, while the other GetCommands
            // overload returns null in that case.
            if (outCommandList == null)
            {
                return outList;
            }

            foreach (var commandType in outCommandList)
            {
                List<string> argumentList;
                CommandArgumentDictionary.TryGetValue(commandType, out argumentList);
                // A command with no entry in CommandArgumentDictionary is skipped, not matched.
                if (argumentList != null)
                {
                    // Ist der gesuchte Parameter im Commandparameter
                    if (argumentList.Any(s => s.Equals(argument)))
                    {
                        outList.Add(commandType);
                    }
                }
            }
            return outList;
        }
    }
}
