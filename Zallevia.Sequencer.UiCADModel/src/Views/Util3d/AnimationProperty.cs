namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    /// <summary>
    /// Properties for animations
    /// </summary>
    public enum AnimationProperty
    {
        /// <summary>
        /// For combining anims 
        /// </summary>
        CombinedAnimation,

        /// <summary>
        /// Each value names a single animated camera quantity, while CombinedAnimation groups
        /// several.
        /// </summary>
        CameraSpherePositionX,

        CameraSpherePositionY,

        CameraSpherePositionZ,

        CameraSphereYaw,

        CameraSpherePitch,

        CameraSphereScale
    }
}
