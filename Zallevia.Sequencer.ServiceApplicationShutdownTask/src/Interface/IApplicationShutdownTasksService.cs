/*
 * Declares a contract for registering actions by integer level, starting them with a bool
 * completion callback, reporting each finished action, and aborting.
 */
using System;

namespace Zallevia.Sequencer.ServiceApplicationShutdownTask.Interface
{
    public delegate void ShutdownTasksFinishedCallback(bool shutdown);

    public interface IApplicationShutdownTasksService
    {
        void SubscribeApplicationShutdownTask(Action task, int level);


        void AbortShutdown();

        void FinishedTask();

        void StartApplicationShutdownTasks(ShutdownTasksFinishedCallback callback);

    }
}
