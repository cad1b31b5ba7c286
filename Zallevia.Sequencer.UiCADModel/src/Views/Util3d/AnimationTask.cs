/*
 * Eases one float value from BeginValue toward DestValue over Duration. Update must be called
 * repeatedly with a timestamp on the same scale as AnimationBeginTime, and it stops changing
 * CurrentValue once EndReached is set.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
  public class AnimationTask : IAnimationTask
  {
    private bool _endReached;

    public EasingFunctionBase EasingFunction { get; set; }
    public AnimationProperty AnimationProperty { get; set; }
    public bool EndReached { get { return _endReached; } }
    public double AnimationBeginTime { get; set; }
    public double Duration { get; set; }
    public float DestValue { get; set; }
    public float CurrentValue { get; set; }
    public float BeginValue { get; set; }

    public AnimationTask()
    {
      _endReached = false;
    }

    public void Update(double currentTimeStemp)
    {
      if (_endReached)
      {
        return;
      }

      double timeDelta = (currentTimeStemp - AnimationBeginTime)/Duration;
      // Progress above 0.99 is snapped to 1.0, so the last update uses Ease(1.0).
      if (timeDelta > 0.99) //endvalue not reached exactly
      {
        _endReached = true;
        timeDelta = 1.0;
      }

      double normalizedTime = EasingFunction.Ease(timeDelta);
      // Example: begin 0, dest 10, Ease result 0.5 gives a difference of -5, so CurrentValue
      // becomes 5.
      double valueDifference = (BeginValue - DestValue)*normalizedTime;
      CurrentValue = BeginValue - (float)valueDifference;
    }
  }
}
