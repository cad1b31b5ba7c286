/*
 * Holds the lines of one sequence in a fixed array whose slots follow the "Command" resource list,
 * and reports each add, delete and line edit through SequenceChange. Project listens to that
 * event, so any change here marks the project unsaved. A new line takes the slot after the highest
 * used one and can get a fresh label from the "Label" list. Lines reach this sequence through
 * their internal LineChange event, which sets Saved to false and raises the edit again as an
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Errors;

namespace Zallevia.Sequencer.Entities.ProgramElements
{
    public class Sequence
    {
        /// <summary>
        /// Slots run from 0 to MaxSequenceLines, but the AddSequence overload that takes a naming
        /// hint starts at 1 and never fills slot 0.
        /// </summary>
        readonly SequenceLine[] _sequenceLines;
        private readonly CommandResourceTable _commandResourceTable;
        private readonly ResourceTable _resourceTable;
        private readonly ResourceType _resourceType;
        private bool _saved;
        /// <summary>
        /// The Program resource argument whose Index equals this sequence's Index; VisibleName
        /// writes through to its Name.
        /// </summary>
        private readonly IArgumentType _argumentType;
        private string _visibleName;
        public event EventHandler<SequenceChangeEventArgs> SequenceChange;
        public event EventHandler<bool> SaveStatusChange;
        public string Name { get; }
        public int Index { get; set; }

        public string VisibleName
        {
            get { return _visibleName; }
            set
            {
                // The argument found in the constructor must exist, because the name is written to
                // it before the field is set.
                _argumentType.Name = value;
                _visibleName = value;
            }
        }
        public int MaxSequenceLines { get; }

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
                    SaveStatusChange?.Invoke(this, value);
                }
            }
        }

        public IEnumerable<SequenceLine> SequenceLines
        {
            get
            {
                lock (_sequenceLines)
                {
                    return new List<SequenceLine>(_sequenceLines.Where(s => s != null));
                }
            }
        }

        public ResourceType Labels
        {
            get { return _resourceTable.Label; }
        }

        public Sequence(int index, CommandTable commandTable, ResourceTable resourceTable)
        {
            Index = index;
            ResourceType resourceType;
            resourceTable.GetArgumentList("Program", out resourceType);
            // Finds the Program argument reserved for this index; the list is copied with ToList
            // before the loop.
            foreach (var argumentType in resourceType.ArgumentList.ToList())
            {
                if (argumentType.Index == Index)
                {
                    _argumentType = argumentType;
                    break;
                }
            }

            // Pads the index to three digits below 100: 5 gives "SubSeq_005", 12 gives
            // "SubSeq_012" and 100 gives "SubSeq_0100".
            if (index >= 10)
            {
                Name = "SubSeq_0" + index;
            }
            else
            {
                Name = "SubSeq_00" + index;
            }
            VisibleName = Name;

            if (resourceTable.GetArgumentList("Command", out _resourceType))
            {
                _sequenceLines = new SequenceLine[_resourceType.MaxIndex + 1];
                // MaxSequenceLines is the highest usable index, one less than the array length.
                MaxSequenceLines = _resourceType.MaxIndex;
            }
            else
            {
                throw new Exception("No command parameter!");
            }
            _resourceTable = resourceTable;
            _commandResourceTable = new CommandResourceTable(commandTable, resourceTable);

            // Each new sequence starts with one line labelled "Step 1", and failing to add it
            // aborts construction.
            var errors = AddSequence("Step 1");
            if (errors != EntitiesErrors.NoErrors)
            {
                throw new Exception("Sequence line exception!");
            }
        }

        /// <summary>
        /// Returns true if <see cref="SequenceLine"/> can be added.
        /// </summary>
        public bool CanAddSequenceLines()
        {
            return (SequenceLines.Count(s => s != null) < MaxSequenceLines);
        }

        public EntitiesErrors AddSequence(string namingHint=null)
        {
            // The next index is the slot after the highest used one. For example, lines 1 and 3
            // give index 4.
            int index = Math.Max(1, Array.FindLastIndex(_sequenceLines, s => s != null) + 1);
            // On an empty array FindLastIndex returns -1, so Math.Max picks 1; once slot
            // MaxSequenceLines is taken the index goes past it and TooManyRows is returned.
            if (index > MaxSequenceLines)
            {
                return EntitiesErrors.TooManyRows;
            }
            var sequenceLine = new SequenceLine(index, _commandResourceTable);
            sequenceLine.LineChange += SequenceLineOnLineChange;

            lock (_sequenceLines)
            {
                _sequenceLines[index] = sequenceLine;
            }
            IArgumentType label;
            // Setting Tag raises LineChange, so a labelled line first produces an Update event and
            // only then the Added event below.
            if(namingHint!=null)
            {
                // If no label can be added, the line stays in its slot without a Tag and the
                // method still returns NoErrors.
                if (sequenceLine.Table.GetLabel(out label))
                {
                    label.Name = namingHint;
                    sequenceLine.Tag = label;
                }
            }
            
            FireListUpdated(ListChangeType.Added, sequenceLine);

            return EntitiesErrors.NoErrors;
        }

        public EntitiesErrors AddSequence(SequenceLine sequenceLine)
        {
            sequenceLine.LineChange += SequenceLineOnLineChange;
            lock (_sequenceLines)
            {
                // Precondition: the line's Index must lie within the array; a taken slot returns
                // DuplicateLineInSequence.
                var sequenceLineAtPosition = _sequenceLines[sequenceLine.Index];
                if (sequenceLineAtPosition != null)
                {
                    return EntitiesErrors.DuplicateLineInSequence;
                }

                _sequenceLines[sequenceLine.Index] = sequenceLine;
            }

            FireListUpdated(ListChangeType.Added, sequenceLine);

            return EntitiesErrors.NoErrors;
        }

        /// <summary>
        /// Unsubscribes first, so the removed line no longer marks the sequence unsaved. The label
        /// of a labelled line is deleted from the "Label" list.
        /// </summary>
        public void DeleteModule(SequenceLine sequenceLine)
        {
            sequenceLine.LineChange -= SequenceLineOnLineChange;
            lock (_sequenceLines)
            {
                // If this was the highest used slot, the next AddSequence with a naming hint
                // reuses its index.
                _sequenceLines[sequenceLine.Index] = null;
                ResourceType resourceType;
                _resourceTable.GetArgumentList("Label", out resourceType);
                if (sequenceLine.Tag != null)
                {
                    resourceType.DeleteArgument(sequenceLine.Tag.Index);
                }
            }

            FireListUpdated(ListChangeType.Deleted, sequenceLine);
        }

        private void FireListUpdated(ListChangeType changeType, SequenceLine sequenceLine)
        {
            // Saved is not touched here; the project marks itself unsaved from this event.
            SequenceChange?.Invoke(this, new SequenceChangeEventArgs { ChangeType = changeType, SequenceLine = sequenceLine });
        }

        private void SequenceLineOnLineChange(object sender, EventArgs eventArgs)
        {
            Saved = false;
            // The sender is the line that raised LineChange, and the Update event carries it as
            // SequenceLine.
            FireListUpdated(ListChangeType.Update, sender as SequenceLine);
        }
    }
}
