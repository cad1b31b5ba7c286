using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.Shared.Events
{
/// <summary>
/// Event which is triggered when the user has pressed on e. g. the Camera default
/// Button
/// </summary>
    public class CadCameraDefaultCommandEvent : PubSubEvent<bool>
    {
        
    }

    /// <summary>
    /// Event which is triggered when the user has pressed on e. g. the Camera front
    /// Button
    /// </summary>
    public class CadCameraFrontCommandEvent : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when the user has pressed on e. g. the Camera right
    /// Button
    /// </summary>
    public class CadCameraRightCommandEvent : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when the user has pressed on e. g. the Camera top
    /// Button
    /// </summary>
    public class CadCameraTopCommandEvent : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when the user has pressed on e. g. the Camera zoom in
    /// Button
    /// </summary>
    public class CadCameraZoomInCommandEvent : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when the user has pressed on e. g. the Camera zoom out
    /// Button
    /// </summary>
    public class CadCameraZoomOutCommandEvent : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when the size of the rendering area begins inside 
    /// Cad3dVisualization and after this the model need to reposition
    /// </summary>
    public class CadRenderingAreaResizeBegin : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when the size of the rendering area ends inside 
    /// Cad3dVisualization and after this the model need to reposition
    /// </summary>
    public class CadRenderingAreaResizeEnd : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when teaching a position in cad visualization
    /// is started
    /// </summary>
    public class CadTeachPositionCommandEvent : PubSubEvent<bool>
    {

    }

    /// <summary>
    /// Event which is triggered when teaching a position in cad visualization
    /// is finished
    /// </summary>
    public class CadTeachPositionFinished : PubSubEvent<bool>
    {

    }
}
