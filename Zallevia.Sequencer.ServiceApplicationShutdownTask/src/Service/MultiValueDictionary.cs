using System.Collections.Generic;

namespace Zallevia.Sequencer.ServiceApplicationShutdownTask.Service
{
    /// <summary>
    /// This represents a dictionary with multiple values for one key
    /// </summary>
    /// <typeparam name="TKey">key type</typeparam>
    /// <typeparam name="TValue">value type</typeparam>
    public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, HashSet<TValue>>
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public MultiValueDictionary()
            : base()
        {
        }

        /// <summary>
        /// Adds a key / values pair to the dictionary. 
        /// If any values already exist with the specified key then the
        /// new values are added to the pre-existing values.
        /// </summary>
        /// <param name="key">dictionary key</param>
        /// <param name="value">value associated with key</param>
        public void Add(TKey key, TValue value)
        {
            //find existing values based on the key
            HashSet<TValue> values = null;
            // A key is created with its first value. A duplicate value is ignored by the set,
            // using TValue's own equality.
            if (!base.TryGetValue(key, out values))
            {
                // dictionary doesn't have key yet, create hash set for key
                values = new HashSet<TValue>();

                // add key / hash set to dictionary
                base.Add(key, values);
            }
            // ok to add, hash set won't allow duplicate values
            values.Add(value);
        }

        /// <summary>
        /// Checks to see if a specified key has the specified value already within it's
        /// collection of values.
        /// </summary>
        /// <param name="key">dictionary key</param>
        /// <param name="value">dictionar value</param>
        public bool ContainsValue(TKey key, TValue value)
        {
            bool found = false;
            HashSet<TValue> values = null;

            // find values based on key, if found then look for value
            if (base.TryGetValue(key, out values))
            {
                // A missing key gives false instead of the exception the indexer would throw.
                found = values.Contains(value);
            }
            return found;
        }

        /// <summary>
        /// Removes the value from the HashSet of values associated with the specified key.
        /// If no values remain for the key then the key is removed as well.
        /// </summary>
        /// <param name="key">dictionary key</param>
        /// <param name="value">dictionary value</param>
        public void Remove(TKey key, TValue value)
        {
            HashSet<TValue> values = null;
            // if key is found, is it mapped to one or more values?
            if (base.TryGetValue(key, out values))
            {
                // Removing an absent value or key changes nothing.
                values.Remove(value);
                // if no more values are mapped to the key then remove the key as well
                if (values.Count <= 0)
                {
                    // Dropping the emptied set means ContainsKey stays true only for keys that
                    // still hold values.
                    base.Remove(key);
                }
            }
        }

        /// <summary>
        /// Merges the specified dictionary. Taking into account that a key may have
        /// multiple values
        /// </summary>
        /// <param name="toMergeWith">dictionary to merge with</param>
        public void Merge(MultiValueDictionary<TKey, TValue> toMergeWith)
        {
            // A null source leaves this dictionary unchanged.
            if (toMergeWith == null)
            {
                return;
            }

            foreach (var kvp in toMergeWith)
            {
                foreach (TValue currentValue in kvp.Value)
                {
                    // Values are added one by one into this dictionary's own sets, so no set is
                    // shared with the source and duplicates collapse.
                    this.Add(kvp.Key, currentValue);
                }
            }
        }

        /// <summary>
        /// Gets values stored under the specified key. If the key is not found
        /// and returnEmptySet is set to true then an empty set is returned.
        /// </summary>
        /// <param name="key">dictionary key</param>
        /// <param name="returnEmptySet">true to return empty set, false otherwise</param>
        /// <returns>Values if found, otherwise null</returns>
        public HashSet<TValue> GetValues(TKey key, bool returnEmptySet)
        {
            HashSet<TValue> values = null;
            if (!base.TryGetValue(key, out values) && returnEmptySet)
            {
                // This empty set is new and not stored, so adding to it does not change the
                // dictionary. With returnEmptySet false a missing key gives null.
                values = new HashSet<TValue>();
            }
            // A found set is the stored one, so changes to it change the dictionary.
            return values;
        }
    }
}
