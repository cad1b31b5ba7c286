/*
 * Keeps a fixed array of argument slots of one ArgumentTypes value, creates the concrete argument
 * object for a slot, and turns slot changes and forwarded argument changes into ResourceTypeChange
 * events. Every add overload ends in GenerateArguments, which checks and fills the slot under a
 * lock on the array. Overloads without an index ask GetFreeIndex for the lowest free slot from 1
 * up. When an argument is created the table subscribes to its ArgumentChange, and both delete
 * methods unsubscribe it. All reads and writes of the array take the lock on _argumentTypes, the
 * only lock object used here.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Errors;


namespace Zallevia.Sequencer.Entities.Logic
{
    /// <summary>
    /// Fixed-size table of arguments of one type, addressed by index. Each add, each delete, each
    /// slot change through SetNewIndex and each forwarded name or value change raises
    /// ResourceTypeChange.
    /// </summary>
    public class ResourceType
    {
        public event EventHandler<ResourceTypeChangeEventArgs> ResourceTypeChange;

        /// <summary>
        /// Parsed from the type string in the constructor. It decides which concrete class
        /// GenerateArguments creates, and which arguments SetNewIndex and
        /// DeleteArgument(IArgumentType) accept.
        /// </summary>
        public ArgumentTypes Types { get; private set; }

        public List<byte[]> InformationPictureList { get; }

        public List<string> InformationTextList { get; }

        /// <summary>
        /// Passed as an int into each new argument's constructor, so a later change to Id does not
        /// reach arguments already created.
        /// </summary>
        public int Id { get; set; }

        public int MaxIndex { get; }

        /// <summary>
        /// Slot i holds the argument with index i, or null. The length is MaxIndex + 1, and the
        /// array also serves as the lock object.
        /// </summary>
        private readonly IArgumentType[] _argumentTypes;

        /// <summary>
        ///     Enumeration über alle Argumentenliste vom Typ <see cref="IArgumentType" />
        /// </summary>
        public IEnumerable<IArgumentType> ArgumentList
        {
            // Returns a copy taken under the lock, so callers can enumerate it while other threads
            // add or delete. Empty slots are left out and the order follows the index.
            get
            {
                IEnumerable<IArgumentType> enumerable;
                lock (_argumentTypes)
                {
                    enumerable = new List<IArgumentType>(_argumentTypes.Where(s => s != null));
                }
                return enumerable;
            }
        }

        public ResourceType(string type, int id, int maxIndex)
        {
            Id = id;
            MaxIndex = maxIndex;
            InformationPictureList = new List<byte[]>();
            InformationTextList = new List<string>();
            // Example: maxIndex 8 gives nine slots, 0 to 8. The free-index search uses only 1 to
            // 8, so slot 0 is filled only through an overload that takes an explicit index.
            _argumentTypes = new IArgumentType[MaxIndex + 1];

            // ReSharper disable once RedundantAssignment
            ArgumentTypes argumentType;
            // Parsing ignores case. If the text names no enum member, TryParse gives the enum's
            // default value, and Types takes that value without any error.
            Enum.TryParse(type, true, out argumentType);
            Types = argumentType;
        }

        /// <summary>
        ///     Added neues Argumente mit Name vom zuverwendenden Index an.
        /// </summary>
        public bool AddArgument(int index, string name)
        {
            // Accepts 0..MaxIndex, so the highest index MaxIndex can be filled too; e.g.
            // MaxIndex 8 allows 0 to 8.
            if (index > MaxIndex || index < 0)
            {
                return false;
            }

            return GenerateArguments(index, name);
        }

        /// <summary>
        ///     Neue Argumente mit verfügbarem Index anhängen.
        /// </summary>
        public bool AddArgument(int index)
        {
            if (index > MaxIndex || index < 0)
            {
                return false;
            }


            // The type name is followed directly by the index, so type Input and index 3 give
            // "Input3". The out overloads put a space between them, giving "Input 3".
            var name = Types + index.ToString();


            return GenerateArguments(index, name);
        }

        /// <summary>
        ///     Neuer Index und neuer Name wird übergeben und der Preferierter index wird geliefert.
        /// </summary>
        public bool AddArgument(string name, out int index)
        {
            // On a full table GetFreeIndex returns -1, so this returns false with index -1.
            index = GetFreeIndex();
            return GenerateArguments(index, name);
        }




        /// <summary>
        ///     Neuer verfügbarer Index anhängen
        /// </summary>
        public bool AddArgument(out int index)
        {

            index = GetFreeIndex();
            var name = Types + " " + index;


            return GenerateArguments(index, name);

        }

        /// <summary>
        ///     Neuer verfügbarer Index anhängen
        /// </summary>
        public bool AddArgument(out IArgumentType argumentType)
        {

            var index = GetFreeIndex();
            var name = Types + " " + index;

            // On a full table this returns false with a null argument. Otherwise the new object is
            // read back from the slot it was placed in.
            var addArgument = GenerateArguments(index, name);

            if (addArgument == false)
            {
                argumentType = null;
                return false;
            }

            lock (_argumentTypes)
            {
                argumentType = _argumentTypes[index];
            }

            return true;

        }

        /// <summary>
        ///     Verschiebt Argument an eine bestimmt Indexposition.
        /// </summary>
        public EntitiesErrors SetNewIndex(IArgumentType argumentType, int positon)
        {
            // An argument whose own type differs from this table's type is refused before any slot
            // is looked at.
            if (Types != argumentType.ArgumentTypes)
            {
                return EntitiesErrors.FalscherTyp;
            }

            // A target slot that already holds an argument is refused with IndexBelegt, and that
            // includes the argument's own slot.
            if (IsOccupied(positon))
            {
                return EntitiesErrors.IndexBelegt;
            }

            // The old index is read here, before Index is changed below, because the old slot is
            // cleared with it.
            var oldIndex = argumentType.Index;

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (Types)
            {
                // Only Input and Output go on to the slot move. The other listed types return
                // TypNichtVeraenderlich without touching the array, and a type not listed, such as
                // Cnc, reaches default and throws.
                case ArgumentTypes.Input:
                    var input = argumentType as Input;
                    if (input != null)
                        input.Index = positon;
                    break;
                case ArgumentTypes.Output:
                    var output = argumentType as Output;
                    if (output != null)
                        output.Index = positon;
                    break;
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
                    return EntitiesErrors.TypNichtVeraenderlich;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The slots change only for a movable type. The old slot is cleared before the new one
            // is set. IsOccupied has already treated a negative position as occupied.
            lock (_argumentTypes)
            {
                _argumentTypes[oldIndex] = null;
                _argumentTypes[positon] = argumentType;
            }
            // Raised as Update with the moved argument, after the lock is released.
            FireTypeUpdated(ListChangeType.Update, argumentType);
            return EntitiesErrors.NoError;
        }

        /// <summary>
        ///     Löscht Argument anhand des Index
        /// </summary>
        public bool DeleteArgument(int index)
        {

            // Accepts 1..MaxIndex, the range the free-index search uses; an empty slot is refused.
            // The Deleted event carries the argument before its slot is cleared.
            if (index > MaxIndex || index < 1 || IsOccupied(index) == false)
            {
                return false;
            }

            lock (_argumentTypes)
            {
                // The argument is unsubscribed before Deleted is raised. Handlers run inside the
                // lock and still find the argument in its slot.
                _argumentTypes[index].ArgumentChange -= OnArgumentChange;
                FireTypeUpdated(ListChangeType.Deleted, _argumentTypes[index]);
                _argumentTypes[index] = null;
            }


            return true;
        }

        /// <summary>
        ///     Löscht Argument anhand des Argumentes
        /// </summary>
        public bool DeleteArgument(IArgumentType argumentType)
        {

            // Only the type is checked. The argument's Index chooses the slot to clear, and the
            // Deleted event carries whatever that slot holds.
            if (argumentType.ArgumentTypes != Types)
            {
                return false;
            }

            argumentType.ArgumentChange -= OnArgumentChange;
            lock (_argumentTypes)
            {
                FireTypeUpdated(ListChangeType.Deleted, _argumentTypes[argumentType.Index]);
                _argumentTypes[argumentType.Index] = null;
            }

            return true;

        }

        public bool FreeIndexAvailable()
        {
            // Scans 1..MaxIndex, the same range GetFreeIndex uses, so a free slot 0 does not
            // count. The lock is taken per slot, so the answer holds only for the moment each slot
            // is read.
            for (var i = 1; i <= MaxIndex; i++)
            {
                lock (_argumentTypes)
                {
                    if (_argumentTypes[i] == null)
                    {
                        return true;
                    }
                }
            }
            return false;


        }

        public List<int> GetListOfFreeIndex()
        {
            var outList = new List<int>();

            // Free indexes come in ascending order. For example, MaxIndex 4 with slots 1 and 3
            // filled gives [2, 4].
            for (var i = 1; i <= MaxIndex; i++)
            {
                lock (_argumentTypes)
                {
                    if (_argumentTypes[i] == null)
                    {
                        outList.Add(i);
                    }
                }
            }
            return outList;

        }

        /// <summary>
        ///     Erstellt die Argumente im Container
        /// </summary>
        private bool GenerateArguments(int index, string name)
        {
            // The check and the store are made under one lock, so two adds can never both take
            // one slot.
            lock (_argumentTypes)
            {
                // IsOccupied also returns true for -1, the value GetFreeIndex gives on a full
                // table, so a full table ends here with false.
                if (IsOccupied(index))
                {
                    return false;
                }


                // Each case builds the class named by Types with the table's Id and the slot
                // index. The inner locks re-enter the lock this thread already holds, which
                // Monitor allows.
                switch (Types)
                {
                    case ArgumentTypes.Label:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Label(name, ArgumentTypes.Label, Id, index);
                        }

                        break;
                    case ArgumentTypes.Input:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Input(name, ArgumentTypes.Input, Id, index);
                        }
                        break;
                    case ArgumentTypes.Output:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Output(name, ArgumentTypes.Output, Id, index);
                        }
                        break;
                    case ArgumentTypes.Flag:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Flag(name, ArgumentTypes.Flag, Id, index);
                        }
                        break;
                    case ArgumentTypes.Integer:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Integer(name, ArgumentTypes.Integer, Id, index);
                        }
                        break;
                    case ArgumentTypes.Real:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Real(name, ArgumentTypes.Real, Id, index);
                        }
                        break;
                    case ArgumentTypes.Timer:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Timer(name, ArgumentTypes.Timer, Id, index);
                        }
                        break;
                    case ArgumentTypes.Position:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Position(name, ArgumentTypes.Position, Id, index);
                        }
                        break;
                    case ArgumentTypes.Offset:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Offset(name, ArgumentTypes.Offset, Id, index);
                        }
                        break;
                    case ArgumentTypes.Pallete:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Pallete(name, ArgumentTypes.Pallete, Id, index);
                        }
                        break;
                    case ArgumentTypes.Command:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Command(name, ArgumentTypes.Command, Id, index);
                        }
                        break;
                    case ArgumentTypes.Program:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Program(name, ArgumentTypes.Program, Id, index);
                        }
                        break;
                    case ArgumentTypes.Cnc:
                        lock (_argumentTypes)
                        {
                            _argumentTypes[index] = new Cnc(name, ArgumentTypes.Cnc, Id, index);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                lock (_argumentTypes)
                {
                    // Added is raised before the table subscribes, so a change made by an Added
                    // handler is not forwarded as an Update. Both steps happen inside the lock.
                    FireTypeUpdated(ListChangeType.Added, _argumentTypes[index]);
                    _argumentTypes[index].ArgumentChange += OnArgumentChange;
                }

                return true;
            }
        }

        private void OnArgumentChange(object sender, ArgumentChangeEventArgs argumentChangeEventArgs)
        {
            // Name and Value changes are forwarded, each as an Update carrying the changed
            // argument. Other change kinds are dropped.
            if (argumentChangeEventArgs.ChangeType == ArgumentChangeType.Name ||
                argumentChangeEventArgs.ChangeType == ArgumentChangeType.Value)
            {
                FireTypeUpdated(ListChangeType.Update, sender as IArgumentType);
            }
        }

        private bool IsOccupied(int index)
        {
            lock (_argumentTypes)
            {
                // A negative index counts as occupied, which keeps the -1 from GetFreeIndex away
                // from the array. Callers check the upper bound.
                return index < 0 || _argumentTypes[index] != null;
            }
        }


        private int GetFreeIndex()
        {
            // Returns the lowest free index in 1..MaxIndex, or -1 if all are filled. For example,
            // slots 1 and 2 filled with slot 3 empty gives 3.
            for (var i = 1; i <= MaxIndex; i++)
            {
                lock (_argumentTypes)
                {
                    if (_argumentTypes[i] == null)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private void FireTypeUpdated(ListChangeType changeType, IArgumentType argumentType)
        {
            // With no subscriber, nothing is raised. Handlers run on the caller's thread, and
            // inside the lock whenever the caller holds it.
            ResourceTypeChange?.Invoke(this, new ResourceTypeChangeEventArgs { ChangeType = changeType, ArgumentType = argumentType });

        }
    }
}
