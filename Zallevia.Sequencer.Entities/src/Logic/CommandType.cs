namespace Zallevia.Sequencer.Entities.Logic
{
    /// <summary>
    /// A command type represents a command. Each command type is defined by a name.
    /// </summary>
    public class CommandType
    {
        /// <summary>
        /// A label internally used to differentiate command types.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The index where the command type can be found in the download array (if used).
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// The sub index for the command type for the download array (if used).
        /// </summary>
        public int SubIndex { get; }

        /// <summary>
        /// True, if the command contains a value.
        /// </summary>
        public bool HasValue { get; }

        /// <summary>
        /// Creates a new instance of the CommandType class.
        /// </summary>
        public CommandType(string name, int index, int subIndex, bool hasValue = true)
        {
            // All four values are set only here. The get-only properties mean an instance never
            // changes after construction.
            Name = name;
            Index = index;
            SubIndex = subIndex;
            HasValue = hasValue;
        }
    }
}
