/*
 * Registers PalleteView with the region named ViewNames.RegionNameUiPalleteRegion, so the view
 * appears there whenever the base class runs RegisterTypes; InitializeModule does nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiPallete.Views;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiPallete.ModuleDefinitions
{
    public class UiPalleteModule : ModuleBase
    {
        private readonly IRegionViewRegistry _regionViewRegistry;

        public UiPalleteModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(
            unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
        }

        protected override void RegisterTypes()
        {
            // RegisterViewWithRegion takes the view type rather than an instance, so Prism creates
            // the view only when the region shows up.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiPalleteRegion, typeof(PalleteView));
        }
    }
}
