/*
 * Checks what the start's container provides: a project service whose project list is seen through
 * every resolve, and a shutdown service that runs subscribed tasks by level and then reports to
 * its callback.
 */
using System.Collections.Generic;
using System.Linq;
using Unity;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceApplicationShutdownTask.Interface;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.ServiceScanNetwork.Interface;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRegistersSharedServices()
        {
            IUnityContainer container = Start.Services();

            Project project = Start.NewProject(container.Resolve<IFilemanagementService>(), "Shared");
            container.Resolve<IProjectService>().AddProject(project);
            // The project added through the first resolve is the single project seen through the
            // second.
            Assert.Same(project, container.Resolve<IProjectService>().ProjectList.Projects.Single());
        }

        [Fact]
        public void ShutdownRunsLevelsInOrderThenCallsBackOnce()
        {
            var service = Start.Services().Resolve<IApplicationShutdownTasksService>();
            var order = new List<string>();
            var done = new System.Threading.ManualResetEventSlim();
            int callbacks = 0;
            // Level 3 is subscribed before level 1, and the order checked below shows that tasks
            // run by ascending level. Each task records its level and calls FinishedTask when
            // done.
            service.SubscribeApplicationShutdownTask(() => { lock (order) order.Add("level 3"); service.FinishedTask(); }, 3);
            service.SubscribeApplicationShutdownTask(() => { lock (order) order.Add("level 1"); service.FinishedTask(); }, 1);

            service.StartApplicationShutdownTasks(shutdown =>
            {
                Assert.True(shutdown);
                callbacks++;
                done.Set();
            });

            // The callback is awaited for up to five seconds. It must receive true and run exactly
            // once.
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { "level 1", "level 3" }, order);
            Assert.Equal(1, callbacks);
        }

        [Fact]
        public void ShutdownWithoutTasksCallsBackAtOnce()
        {
            var service = Start.Services().Resolve<IApplicationShutdownTasksService>();
            int thread = -1;

            // With no tasks subscribed, the callback runs at once on the calling thread, before
            // StartApplicationShutdownTasks returns.
            service.StartApplicationShutdownTasks(shutdown => thread = System.Environment.CurrentManagedThreadId);

            Assert.Equal(System.Environment.CurrentManagedThreadId, thread);
        }
    }
}
