/*
 * Numeric codes for each argument kind. The values are explicit, and Command jumps to 20, so 13
 * through 19 are unassigned.
 */
namespace Zallevia.Sequencer.Entities.Logic.Enums
{
    public enum ArgumentTypes
    {
        Label = 1,
        Input = 2,
        Output = 3,
        Flag = 4,
        Integer = 5,
        Real = 6,
        Timer = 7,
        Position = 8,
        Program = 9,
        Offset = 10,
        Pallete = 11,
        Cnc = 12,
        Command = 20
    }
}
