/*
 * Keeps a project's sequences in a fixed array whose slots are the indices of the "Program"
 * resource list, and tracks whether anything changed since the last save. Adding a sequence
 * reserves an index in that list, builds the sequence with its own ResourceTable and stores it in
 * that slot; deleting clears the slot and releases the index. Change events from sequences, the
 * resource table and the coordinate table all set Saved to false. ProjectSaved sets it back to
 * true for the project and each stored sequence. Array access locks the array, and list events are
 * raised after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Errors;

namespace Zallevia.Sequencer.Entities.ProgramElements
{
    public class Project
    {
        /// <summary>
        /// One slot per Program index from 0 to MaxIndex, so its length is MaxIndex + 1; an empty
        /// slot is null.
        /// </summary>
        readonly Sequence[] _sequences;
        private readonly CommandTable _commandTable;
        private readonly ResourceTable _resourceTable;
        private readonly ResourceType _programResourceType;
        private bool _saved;

        public string Name { get; set; }
        public ValueResourceTable ValueTable { get; }
        public CoordinateTable CoordinateTable { get; }
        public event EventHandler<ProjectChangeEventArgs> ProjectChange;

        public int MaxSequences { get; }

        public string SaveLocation { get; set; }

        /// <summary>
        /// Has no unsaved changes.
        /// </summary>
        public bool Saved
        {
            get { return _saved; }
            set
            {
                if (value != _saved)
                {
                    _saved = value;
                    // Raised only when the value actually flips, so a run of edits gives a single
                    // false notification.
                    SaveStatusChange?.Invoke(this, value);
                }
            }
        }
        public event EventHandler<bool> SaveStatusChange;

        public IEnumerable<Sequence> Sequences
        {
            get
            {
                lock (_sequences)
                {
                    // Returns a snapshot of the non-null slots in index order, so callers can
                    // iterate while sequences are added or removed.
                    return new List<Sequence>(_sequences.Where(s => s != null));
                }
            }
        }

        public ResourceTable ResourceTable { get { return _resourceTable; } }

        public Project(string name, CommandTable commandTable, ResourceTable resourceTable, ValueResourceTable valueTable, CoordinateTable coordinateTable)
        {
            Name = name;
            ValueTable = valueTable;
            CoordinateTable = coordinateTable;
            _commandTable = commandTable;
            _resourceTable = resourceTable;
            resourceTable.ResourceUpdate += ResourceTableOnResourceUpdate;
            CoordinateTable.ResourceUpdate += ResourceTableOnResourceUpdate;

            // A first sequence is created right away, taking whatever index AddArgument hands out
            // first.
            if (resourceTable.GetArgumentList("Program", out _programResourceType))
            {
                _sequences = new Sequence[_programResourceType.MaxIndex + 1];
                // MaxSequences is the highest index, not the array length; with MaxIndex 8 the
                // array has 9 slots.
                MaxSequences = _programResourceType.MaxIndex;
                AddSequence();
            }
        }

        /// <summary>
        /// Returns true if a <see cref="Sequence"/> can be added.
        /// </summary>
        public bool CanAddSequences()
        {
            return (Sequences.Count(s => s != null) < MaxSequences);
        }

        public EntitiesErrors AddSequence()
        {
            if (!_programResourceType.FreeIndexAvailable())
            {
                return EntitiesErrors.NotIndexAvailable;
            }

            int index;
            // The index is reserved before the Sequence is built because its constructor searches
            // the Program list for the argument with that index to bind VisibleName.
            if (!_programResourceType.AddArgument(out index))
            {
                return EntitiesErrors.CouldNotAddArgument;
            }

            // Each sequence gets a new ResourceTable constructed from the project's table.
            var resourceTable = new ResourceTable(_resourceTable);
            var sequence = new Sequence(index, _commandTable, resourceTable);
            sequence.SequenceChange += SequenceOnSequenceChange;

            lock (_sequences)
            {
                _sequences[index] = sequence;
            }

            FireListUpdated(ListChangeType.Added, sequence);

            return EntitiesErrors.NoErrors;
        }

        public EntitiesErrors AddSequence(Sequence sequence)
        {
            lock (_sequences)
            {
                // Precondition: sequence.Index must lie within the array; an occupied slot is
                // refused and the sequence is not subscribed.
                var sequenceAtPosition = _sequences[sequence.Index];
                if (sequenceAtPosition != null)
                {
                    return EntitiesErrors.DuplicateSequenceIndex;
                }

                _sequences[sequence.Index] = sequence;
                sequence.SequenceChange += SequenceOnSequenceChange;
            }

            FireListUpdated(ListChangeType.Added, sequence);

            return EntitiesErrors.NoErrors;
        }

       

        public void DeleteModule(Sequence sequence)
        {
            lock (_sequences)
            {
                _sequences[sequence.Index] = null;
                ResourceType resourceType;
                _resourceTable.GetArgumentList("Program", out resourceType);
                // Releasing the Program argument lets AddArgument hand this index out again.
                resourceType.DeleteArgument(sequence.Index);
            }

            FireListUpdated(ListChangeType.Deleted, sequence);
        }

        public void ProjectSaved()
        {
            Saved = true;
            foreach (var sequence in Sequences)
                sequence.Saved = true;
        }

        private void FireListUpdated(ListChangeType changeType, Sequence sequence)
        {
            // Saved is cleared before the event, so handlers already see the unsaved state.
            Saved = false;
            ProjectChange?.Invoke(this, new ProjectChangeEventArgs { ChangeType = changeType, Sequence = sequence });
        }

        private void SequenceOnSequenceChange(object sender, SequenceChangeEventArgs sequenceChangeEventArgs)
        {
            Saved = false;
        }

        private void ResourceTableOnResourceUpdate(object sender, EventArgs eventArgs)
        {
            Saved = false;
        }
    }
}
