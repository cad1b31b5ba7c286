/*
 * Repeats the names and values 1 to 9 of Axis exactly.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum PlcAxis
    {
        X = 1,
        Y = 2,
        Z = 3,
        A = 4,
        B = 5,
        C = 6,
        U = 7,
        V = 8,
        W = 9,
    }
}
