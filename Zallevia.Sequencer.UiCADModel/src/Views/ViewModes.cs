/*
 * The CAD view's two modes; changing between them toggles the teach marker.
 */
namespace Zallevia.Sequencer.UiCADModel.Views
{
    public enum ViewModes
    {
        NormalMode,
        TeachMode
    }
}
