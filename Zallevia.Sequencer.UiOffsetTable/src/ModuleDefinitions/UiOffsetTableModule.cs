/*
 * Prism module that adds the offset table view to a named region, so the region manager creates
 * that view when the region is created; no other start-up work is done.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiOffsetTable.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiOffsetTable.ModuleDefinitions
{
    public class UiOffsetTableModule : ModuleBase
    {
        private readonly IRegionViewRegistry _regionViewRegistry;

        public UiOffsetTableModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }
        

        protected override void InitializeModule()
        {

        }

        protected override void RegisterTypes()
        {
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiOffsetTableRegion, typeof(OffsetTableView));
        }
    }
}
