/*
 * Prism module that puts the file-management service into the Unity container: InitializeModule
 * registers FilemanagementService for IFilemanagementService, and RegisterTypes registers nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServiceFilemanagement.Service;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.ServiceFilemanagement.ModuleDefinitions
{
    public class FilemanagementModule : ModuleBase
    {
        #region constructor
        public FilemanagementModule(IUnityContainer unityContainer, IRegionManager regionManager)
        : base(unityContainer, regionManager)
        {
        }
        #endregion

        #region protected methods

        protected override void InitializeModule()
        {
            // ContainerControlledLifetimeManager makes the container return one shared instance on
            // every resolve, so all consumers work with the same service object.
            this.UnityContainer.RegisterType<IFilemanagementService, FilemanagementService>(new ContainerControlledLifetimeManager());
        }
        protected override void RegisterTypes()
        {

        }
        #endregion
    }
}
