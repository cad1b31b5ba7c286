/*
 * Common contract for every argument kind: a renamable entry with a read-only Id, Index and kind,
 * a settable error flag, and a change event.
 */
using System;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Logic.Enums;

namespace Zallevia.Sequencer.Entities.Interface
{
    public interface IArgumentType
    {
        bool HasErrorHint { get; set; }
        event EventHandler<ArgumentChangeEventArgs> ArgumentChange;
        ArgumentTypes ArgumentTypes { get; }
        string Name { get; set; }
        int Id { get; }
        int Index { get; }
    }
}
