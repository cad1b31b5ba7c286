/*
 * Prism module for the position table. It registers PositionTableViewModel as the
 * IJogPositionService in the Unity container and attaches PositionTableView to the region named by
 * ViewNames.RegionNameUiPositionTableRegion.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiPositionTable.Services;
using Zallevia.Sequencer.UiPositionTable.ViewModels;
using Zallevia.Sequencer.UiPositionTable.Views;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiPositionTable.ModuleDefinitions
{
    public class UiPositionTableModule : ModuleBase
    {
        private readonly IRegionViewRegistry _regionViewRegistry;

        public UiPositionTableModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
          
        }

        protected override void RegisterTypes()
        {
            // ContainerControlledLifetimeManager makes every resolve of IJogPositionService return
            // the same PositionTableViewModel instance, so all callers share one selection.
            UnityContainer.RegisterType<IJogPositionService, PositionTableViewModel>(new ContainerControlledLifetimeManager());
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiPositionTableRegion, typeof(PositionTableView));
        }
    }
}
