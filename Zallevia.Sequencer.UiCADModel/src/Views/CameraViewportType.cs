/*
 * Camera viewpoints the 3D view can take, with Custom for others.
 */
namespace Zallevia.Sequencer.UiCADModel.Views
{
    public enum CameraViewportType
    {
        Custom,
        Isometric,
        Top,
        Right,
        Front
    }
}
