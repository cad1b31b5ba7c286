namespace Zallevia.Sequencer.Errors
{
    /// <summary>
    /// Results of the operations on the entities (projects, sequences, resource tables).
    /// The names that mean success share one value.
    /// </summary>
    public enum EntitiesErrors
    {
        NoError = 0,
        NoErrors = NoError,
        FalscherTyp,
        IndexBelegt,
        TypNichtVeraenderlich,
        NotIndexAvailable,
        CouldNotAddArgument,
        DuplicateSequenceIndex,
        TooManyRows,
        DuplicateLineInSequence,
        ZuwenigePlaetze,
        IndexNichtVergeben,
        StringFalschUmgewandelt,
        WrongArgTypeName,
        NoSuchArgTypeInTable
    }
}
