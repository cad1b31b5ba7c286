/*
 * One view mode and two teach modes, listed as named values.
 */
namespace Zallevia.Sequencer.UiCADModel.Views
{
    public enum Mode
    {
        ViewMode,
        TeachXYMode,
        TeachZMode
    }
}
