/*
 * One row of a sequence: three condition parameters, the command fields Logic1 and Logic2, an
 * operation and an after-operation, plus an optional label in Tag. Assigning any of these, or a
 * change inside an attached parameter or label, ends in the internal LineChange event. The owning
 * Sequence turns that event into an unsaved state and an Update notification. Setters move the
 * child subscription from the old object to the new one, so only the current object is listened
 * to.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.ProgramElements
{
    public class SequenceLine 
    {
        private IArgumentType _tag;
        private SequenceParameter _firstCondition;
        private CommandType _logic1;
        private CommandType _logic2;
        private SequenceParameter _secondCondition;
        private SequenceParameter _thirdCondition;
        private SequenceParameter _operation;
        private SequenceParameter _afterOperation;
        public short _row;
        public short _rowNo;
        public short _column;
        public short _columnNo;
        internal event EventHandler LineChange;
        public int Index { get; set; }
        /// <summary>
        /// Shared with the other lines of the same Sequence and used for label and command lookups.
        /// </summary>
        public CommandResourceTable Table { get; }

        public IArgumentType Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                // Raised before the new value is stored, so a handler reading Tag still sees the
                // old label.
                LineChange?.Invoke(this, null);
                // Unhooking the old label and hooking the new one keeps edits to a replaced label
                // from reaching this line.
                if (_tag != null)
                    _tag.ArgumentChange -= OnArgumentChange;
                _tag = value;
                if (value != null)
                    _tag.ArgumentChange += OnArgumentChange;
            }
        }

        public SequenceParameter FirstCondition
        {
            get
            {
                return _firstCondition;
            }
            set
            {
                LineChange?.Invoke(this, null);
                if (_firstCondition != null)
                    _firstCondition.ValueChanged -= ConditionOnValueChanged;
                _firstCondition = value;
                // Assigning the same parameter again unsubscribes and then resubscribes it, so
                // this property never attaches the handler twice.
                if (value != null)
                    _firstCondition.ValueChanged += ConditionOnValueChanged;
            }
        }

        public CommandType Logic1
        {
            get { return _logic1; }
            set
            {
                // Logic commands have no events to follow, so only the assignment itself is
                // reported.
                LineChange?.Invoke(this, null);
                _logic1 = value;
            }
        }

        public SequenceParameter SecondCondition
        {
            get
            {
                return _secondCondition;
            }
            set
            {
                LineChange?.Invoke(this, null);
                if (_secondCondition != null)
                    _secondCondition.ValueChanged -= ConditionOnValueChanged;
                _secondCondition = value;
                if (value != null)
                    _secondCondition.ValueChanged += ConditionOnValueChanged;
            }
        }

        public CommandType Logic2
        {
            get { return _logic2; }
            set
            {
                LineChange?.Invoke(this, null);
                _logic2 = value;
            }
        }

        public SequenceParameter ThirdCondition
        {
            get
            {
                return _thirdCondition;
            }
            set
            {
                LineChange?.Invoke(this, null);
                if (_thirdCondition != null)
                    _thirdCondition.ValueChanged -= ConditionOnValueChanged;
                _thirdCondition = value;
                if (value != null)
                    _thirdCondition.ValueChanged += ConditionOnValueChanged;
            }
        }

        public SequenceParameter Operation
        {
            get
            {
                return _operation;
            }
            set
            {
                if (_operation != null)
                    _operation.ValueChanged-= ConditionOnValueChanged;
                // Unlike the condition setters, LineChange is raised only when a different object
                // is assigned, and only after it is stored.
                if (!ReferenceEquals(_operation, value))
                {
                    _operation = value;
                    LineChange?.Invoke(this, null);
                }
                
                // Even for the same object the handler is removed above and added here, leaving
                // exactly one subscription.
                if (value != null)
                    _operation.ValueChanged += ConditionOnValueChanged;
            }
        }

        public SequenceParameter AfterOperation
        {
            get
            {
                return _afterOperation;
            }
            set
            {
                if (_afterOperation != null)
                    _afterOperation.ValueChanged -= ConditionOnValueChanged;
                // Same rule as Operation: assigning the current parameter again raises no
                // LineChange.
                if (!ReferenceEquals(_afterOperation, value))
                {
                    _afterOperation = value;
                    LineChange?.Invoke(this, null);
                }
                if (value != null)
                    _afterOperation.ValueChanged += ConditionOnValueChanged;
            }
        }

        /// <summary>
        /// A plain flag; setting it raises no event.
        /// </summary>
        public bool HasErrorHint { get; set; }

        public SequenceLine(int index, CommandResourceTable commandResourceTable)
        {
            Index = index;
            // LineChange has no handler until the owning Sequence subscribes, so edits made before
            // that are not reported.
            Table = commandResourceTable;
        }
        /// <summary>
        /// Row, RowNo, Column and ColumnNo are plain fields: whoever writes one calls this, so the
        /// change marks the sequence unsaved like the other edits.
        /// </summary>
        public void RaiseLineChange()
        {
            LineChange?.Invoke(this, null);
        }

        private void OnArgumentChange(object sender, ArgumentChangeEventArgs argumentChangeEventArgs)
        {
            // Any ArgumentChange from the label counts as an edit of this line.
            LineChange?.Invoke(this, null);
        }

        private void ConditionOnValueChanged(object sender, EventArgs eventArgs)
        {
            LineChange?.Invoke(this, null);
        }
    }
}
