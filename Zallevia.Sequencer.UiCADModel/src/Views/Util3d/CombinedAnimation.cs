/*
 * Groups several AnimationTasks that run in parallel from one begin time, and counts as finished
 * only once every sub-task has ended.
 */
using System.Collections.Generic;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class CombinedAnimation : IAnimationTask
    {
        public List<AnimationTask> SubAnimationTasks { get; set; }

        private bool _endReached = false;

        public bool EndReached
        {
            get { return _endReached; }
        }

        /// <summary>
        /// Write-only; forwards the begin time to every sub-task.
        /// </summary>
        public double AnimationBeginTime
        {
            set
            {
                foreach (var subAnimation in SubAnimationTasks)
                {
                    subAnimation.AnimationBeginTime = value;
                }
            }
        }

        public AnimationProperty AnimationProperty { get; set; }

        public CombinedAnimation()
        {
            SubAnimationTasks = new List<AnimationTask>();
            AnimationProperty = AnimationProperty.CombinedAnimation;
        }

        /// <summary>
        /// Only unfinished sub-tasks are updated. EndReached becomes true on the first call in
        /// which all had already ended, which is one call after the last one finishes, or on the
        /// first call if the list is empty.
        /// </summary>
        public void Update(double currentTimeStemp)
        {
            var ended = true;
            foreach (var subAnimation in SubAnimationTasks)
            {
                if (!subAnimation.EndReached)
                {
                    ended = false;
                    subAnimation.Update(currentTimeStemp);
                }

            }
            _endReached = ended;
        }
    }
}
