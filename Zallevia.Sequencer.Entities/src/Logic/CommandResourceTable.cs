/*
 * Joins a command table with a resource table, so callers can ask which commands exist for an
 * instruction type and which resource lists a command or instruction type takes its arguments
 * from. Argument names from the command table are looked up one by one in the resource table, and
 * names it does not know are dropped. Labels are added to and removed from the resource list named
 * "Label". Sequence builds one instance and hands it to each of its lines as Table.
 */
using System.Collections.Generic;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Logic
{
    public class CommandResourceTable
    {
        private readonly CommandTable _commandTable;
        private readonly ResourceTable _resourceTable;

        public CommandResourceTable(CommandTable commandTable, ResourceTable resourceTable)
        {
            _commandTable = commandTable;
            _resourceTable = resourceTable;
        }

        /// <summary>
        /// This method adds a new label to resource table and returns label argument that was added. Null returned if label could not be added.
        /// </summary>
        public bool GetLabel(out IArgumentType label)
        {
            ResourceType resourceType;
            if (_resourceTable.GetArgumentList("Label", out resourceType))
            {
                // The out label comes straight from AddArgument, and its success flag is passed
                // through unchanged.
                return resourceType.AddArgument(out label);
               
            }
            // Without a "Label" list the caller gets false and a null label.
            label = null;
            return false;
        }
        /// <summary>
        /// This method deletes the given label from resource table. False returned if label could not be deleted.
        /// </summary>
        public bool DeleteLabel(IArgumentType label)
        {
            ResourceType resourceType;
            if (_resourceTable.GetArgumentList("Label", out resourceType))
            {
               return resourceType.DeleteArgument(label);
            }
            return false;
        }

        public List<CommandType> GetCommands(InstructionTypes instructionTypes)
        {
            return _commandTable.GetCommands(instructionTypes);
        }
        public List<CommandType> GetCommands(InstructionTypes instructionTypes, IArgumentType argumentType)
        {
            // The argument's kind is passed as its enum name, so the command table matches on that
            // text.
            return _commandTable.GetCommands(instructionTypes, argumentType.ArgumentTypes.ToString());
        }

        public List<ResourceType> GetResources(InstructionTypes instructionTypes)
        {
            // Results keep the order of the names from the command table; a name with no resource
            // list is skipped, so the result may be shorter or empty.
            var resourceNames = _commandTable.GetArguments(instructionTypes);
            var types = new List<ResourceType>();

            foreach (var resourceName in resourceNames)
            {
                ResourceType resourceType;

                if (_resourceTable.GetArgumentList(resourceName, out resourceType))
                    types.Add(resourceType);
            }
            return types;
        }

        public bool HasResources(CommandType commandType)
        {
            // True when at least one argument name of the command resolves to a resource list.
            return GetResources(commandType).Count > 0;
        }
        public List<ResourceType> GetResources(CommandType commandType)
        {
            var resourceNames = _commandTable.GetArguments(commandType);

            var types = new List<ResourceType>();

            foreach (var resourceName in resourceNames)
            {
                ResourceType resourceType;

                if (_resourceTable.GetArgumentList(resourceName, out resourceType))
                    types.Add(resourceType);
            }

            return types;
        }
    }
}
