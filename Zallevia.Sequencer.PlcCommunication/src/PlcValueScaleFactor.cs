/*
 * Four powers of ten, 1 to 1000, named as scale factors.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum PlcValueScaleFactor
    {
        Normal = 1,
        FactorTen = 10,
        FactorHundred = 100,
        FactorThousend = 1000,
    }
}
