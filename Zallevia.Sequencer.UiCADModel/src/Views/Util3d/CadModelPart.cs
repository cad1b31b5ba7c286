/*
 * Machine and its axis parts: Z, Y and two X axes.
 */
namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public enum CadModelPart
    {
        Machine,
        ZAxis,

        YAxis,
        XAxis1,

        XAxis2
    }
}
