/*
 * Prism module that registers the network scan service in the Unity container as one shared
 * instance, so every consumer resolving INetworkScanService sees the same results list and events.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.ServiceScanNetwork.Interface;
using Zallevia.Sequencer.ServiceScanNetwork.Service;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.ServiceScanNetwork.ModuleDefinitions
{
    public class NetworkScanModule : ModuleBase
    {
        #region Fields
        private IUnityContainer _unityContainer;
        #endregion

        public NetworkScanModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
            _unityContainer = unityContainer;
        }

        #region Methods

        protected override void InitializeModule()
        {
            // ContainerControlledLifetimeManager keeps a single instance per container, whereas a
            // transient registration would hand each consumer its own empty ScanResult.
            base.UnityContainer.RegisterType<INetworkScanService, NetworkScanService>(new ContainerControlledLifetimeManager());
        }

        protected override void RegisterTypes() { }

        #endregion
    }
}
