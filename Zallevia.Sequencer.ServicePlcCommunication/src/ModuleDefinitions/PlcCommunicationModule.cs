/*
 * Registers the PLC communication service with the Unity container when this Prism module
 * initializes.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Service;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.ServicePlcCommunication.ModuleDefinitions
{
    public class PlcCommunicationModule : ModuleBase
    {
        public PlcCommunicationModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
            // A container-controlled lifetime makes every resolve return the same
            // PlcCommunicationService, so all callers share one connection and message loop.
            this.UnityContainer.RegisterType<IPlcCommunicationService, PlcCommunicationService>(
                new ContainerControlledLifetimeManager());
        }

        protected override void RegisterTypes()
        {
        }
    }
}
