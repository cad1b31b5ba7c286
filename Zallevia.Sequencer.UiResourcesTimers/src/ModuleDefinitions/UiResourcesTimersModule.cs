/*
 * Prism module that, during type registration, attaches ResourcesTimersView to the named timers
 * region so that Prism creates the view when that region is shown; module initialization does no
 * work.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourcesTimers.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResourcesTimers.ModuleDefinitions
{
    public class UiResourcesTimersModule : ModuleBase
    {
        public UiResourcesTimersModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager) { }

        protected override void InitializeModule() { }

        protected override void RegisterTypes()
        {
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiResourcesTimersRegion, typeof(ResourcesTimersView));
        }
    }
}
