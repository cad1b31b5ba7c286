/*
 * Numbers nine axes from 1 upward, so the default value 0 names no axis.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum Axis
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
