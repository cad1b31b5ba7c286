/*
 * Prism module that registers ApplicationShutdownTasksService for IApplicationShutdownTasksService
 * with a container-controlled lifetime. Every resolution from that container therefore gets one
 * shared instance, which matters because the counters and callback live in the instance.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.ServiceApplicationShutdownTask.Interface;
using Zallevia.Sequencer.ServiceApplicationShutdownTask.Service;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.ServiceApplicationShutdownTask.ModuleDefinition
{
    /// <summary>
    /// OnDemand = false makes Prism initialize this module with the others at startup rather than
    /// on explicit request.
    /// </summary>
    [Module(ModuleName = ModuleName, OnDemand = false)]
    public class ApplicationShutdownTaskServiceModule : ModuleBase
    {
        /// <summary>
        /// The Module attribute uses this constant, so loading the module by name should use it
        /// too.
        /// </summary>
        public const string ModuleName = "ApplicationShutdownTaskServiceModule";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="unityContainer">container, that gets injected via dependency injection</param>
        /// <param name="regionManager">regionmanager, that gets injected via dependency injection</param>
        public ApplicationShutdownTaskServiceModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }


        #region Protected Methods

        /// <summary>
        /// Module initialization
        /// </summary>
        protected override void InitializeModule()
        {
            /* Register IApplicationShutdownTasksService */
            UnityContainer.RegisterType<IApplicationShutdownTasksService, ApplicationShutdownTasksService>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Nothing is registered here; the service registration sits in InitializeModule.
        /// </summary>
        protected override void RegisterTypes()
        {
        }
        #endregion
    }
}
