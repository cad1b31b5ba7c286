/*
 * Operating modes numbered in steps of ten, from ModeConfig 10 to ModeRunCncFile 70; 0 names none.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum OpMode
    {
        ModeConfig = 10,
        ModeHome = 20,
        ModeJog = 30,
        ModeInch = 40,
        ModeAdjustPosition = 50,
        ModeRunCnc = 60,
        ModeRunCncFile = 70,
    }
}
