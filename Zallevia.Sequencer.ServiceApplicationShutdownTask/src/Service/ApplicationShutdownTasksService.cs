/*
 * Runs subscribed actions level by level in ascending order. All actions of the lowest level start
 * on the task scheduler, and the next existing level starts once FinishedTask has been called as
 * many times as the current level launched. Shared counters under one lock track progress. The
 * stored callback gets true when every subscription is reported finished, or false on abort.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zallevia.Sequencer.ServiceApplicationShutdownTask.Interface;
using Microsoft.Practices.ObjectBuilder2;

namespace Zallevia.Sequencer.ServiceApplicationShutdownTask.Service
{
    public class ApplicationShutdownTasksService : IApplicationShutdownTasksService
    {
        /// <summary>
        /// Represents a task needed for the application shutdown
        /// </summary>
        private class ApplicationShutdownTask
        {
            public ApplicationShutdownTask(int level, Action task)
            {
                Level = level;
                this.Task = task;
            }
            /// <summary>
            /// Is task already started
            /// </summary>
            public bool Started { get; set; }

            /// <summary>
            /// Priority/Level of the task
            /// </summary>
            public int Level { get; set; }

            /// <summary>
            /// Task
            /// </summary>
            public Action Task { get; set; }
        }

        /// <summary>
        /// Serializes FinishedTask and the start of a run, since reports may come from the actions'
        /// own threads.
        /// </summary>
        private readonly object _mutex = new object();
        private readonly MultiValueDictionary<int, ApplicationShutdownTask> _shutdownTasks;
        private ShutdownTasksFinishedCallback _callback;
        /// <summary>
        /// Counts reports since the current level began; equality with _totalTasksCurrentLevel
        /// marks that level done.
        /// </summary>
        private int _tasksCurrentLevelFinishedCounter;
        private int _totalTasksCurrentLevel;
        private int _totalTasksFinshedCounter;
        private int _taskCurrentLevel;
        private int _totalTasks;

        public ApplicationShutdownTasksService()
        {
            _totalTasksFinshedCounter = 0;
            _taskCurrentLevel = 0;
            _tasksCurrentLevelFinishedCounter = 0;
            _totalTasksCurrentLevel = 0;
            _shutdownTasks = new MultiValueDictionary<int, ApplicationShutdownTask>();
        }

        /// <summary>
        /// Example with two actions at level 0 and one at level 5: the start launches both level-0
        /// actions. The second report makes 2 == 2 and 2 &lt; 3, so the level climbs 1…5 and one
        /// action starts. Its report gives 3 &gt;= 3, and the callback gets true while the lock is
        /// still held.
        /// </summary>
        public void FinishedTask()
        {
            lock (_mutex)
            {
                _tasksCurrentLevelFinishedCounter++;
                _totalTasksFinshedCounter++;
                if (_tasksCurrentLevelFinishedCounter == _totalTasksCurrentLevel)
                {
                    if (_totalTasksFinshedCounter >= _totalTasks)
                    {
                        _callback.Invoke(true);
                    }
                    else
                    {
                        _taskCurrentLevel++;
                        // Search for next run of tasks
                        while (!_shutdownTasks.ContainsKey(_taskCurrentLevel))
                        {
                            _taskCurrentLevel++;
                        }
                        _totalTasksCurrentLevel = 0;
                        _tasksCurrentLevelFinishedCounter = 0;

                        _shutdownTasks[_taskCurrentLevel].ForEach(task =>
                        {
                            if (!task.Started)
                            {
                                // Only actions launched now are counted, so the level's target
                                // matches what actually runs.
                                _totalTasksCurrentLevel++;
                                task.Started = true;
                                // The service never reports completion itself: each action, or
                                // whoever owns it, must call FinishedTask, or the run never
                                // advances.
                                new System.Threading.Tasks.Task(task.Task).Start();
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Uses the callback stored by StartApplicationShutdownTasks, so that method must have run
        /// first.
        /// </summary>
        public void AbortShutdown()
        {
            _totalTasksFinshedCounter = 0;
            _taskCurrentLevel = 0;
            _tasksCurrentLevelFinishedCounter = 0;
            _totalTasksCurrentLevel = 0;
            // Started flags are cleared so a later start launches every level again; jobs already
            // running are not stopped.
            _shutdownTasks.Keys.ToList().ForEach(level => _shutdownTasks[level].ForEach(task => task.Started = false));
            _callback.Invoke(false);
        }

        public void SubscribeApplicationShutdownTask(Action task, int level)
        {
            // ApplicationShutdownTask keeps reference equality, so each call stores a new entry
            // even for a repeated Action.
            _shutdownTasks.Add(level, new ApplicationShutdownTask(level, task));
            _totalTasks++;
        }

        public void StartApplicationShutdownTasks(ShutdownTasksFinishedCallback callback)
        {
            this._callback = callback;
            if (_shutdownTasks.Count == 0)
            {
                // With nothing subscribed, the callback gets true at once.
                callback.Invoke(true);
                return;
            }
            lock (_mutex)
            {
                _totalTasksCurrentLevel = 0;
                _tasksCurrentLevelFinishedCounter = 0;
                _taskCurrentLevel = _shutdownTasks.Keys.Min();

                // Start first tasks with the lowest level
                _shutdownTasks[_shutdownTasks.Keys.Min()].ForEach(task =>
                {
                    _totalTasksCurrentLevel++;
                    task.Started = true;
                    new System.Threading.Tasks.Task(task.Task).Start();
                });
            }
        }
    }
}
