/*
 * A task gets a start time, then Update calls with timestamps; EndReached reports completion.
 */
namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public interface IAnimationTask
    {
        AnimationProperty AnimationProperty { get; set; }

        bool EndReached { get; }

        double AnimationBeginTime { set; }

        void Update(double currentTimeStemp);
    }
}
