/*
 * Maps argument indexes of one type to display names, starting with each index's own number as
 * text. AddValueResource replaces a name, GetValueResource turns an argument's Index into its
 * name, and GetIndex does the reverse lookup. Results are reported as EntitiesErrors codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Errors;


namespace Zallevia.Sequencer.Entities.Logic
{
    public class ValueResourceType
    {
        public ArgumentTypes Types { get; }
        public Dictionary<int, string> ValueDictionary { get; }

        public List<string> GetValueList => ValueDictionary.Values.ToList();

        private readonly int _maxValues;

        public ValueResourceType(string type, int maxValues)
        {
            // ReSharper disable once RedundantAssignment
            ArgumentTypes argumentType;
            Enum.TryParse(type, true, out argumentType);
            Types = argumentType;

            _maxValues = maxValues;
            ValueDictionary = new Dictionary<int, string>(maxValues);
            // Prefills keys 1..maxValues with their number as text. For example, maxValues 3 gives
            // {1:"1", 2:"2", 3:"3"}.
            for (var i = 1; i <= maxValues; i++)
            {
                ValueDictionary[i] = i.ToString();
            }

        }

        public EntitiesErrors AddValueResource(int index, string name)
        {
            // Only indexes above maxValues are refused. Any other index is written, replacing the
            // earlier name for that key.
            if (index > _maxValues)
            {
                return EntitiesErrors.ZuwenigePlaetze;
            }

            ValueDictionary[index] = name;
            return EntitiesErrors.NoError;
        }

        public string GetValueResource(IArgumentType argumentType)
        {
            string output;

            // An index with no entry falls back to the index as text. For example, Index 12 with
            // maxValues 8 gives "12".
            if (!ValueDictionary.TryGetValue(argumentType.Index, out output))
            {
                output = argumentType.Index.ToString();
            }

            return output;
        }

        public EntitiesErrors GetIndex(string name, out int index)
        {
            if (!ValueDictionary.ContainsValue(name))
            {
                index = -1;
                return EntitiesErrors.IndexNichtVergeben;
            }

            // When several indexes share a name, the first match in the dictionary's enumeration
            // order wins.
            index = ValueDictionary.FirstOrDefault(x => x.Value == name).Key;
            return EntitiesErrors.NoError;

        }




    }
}
