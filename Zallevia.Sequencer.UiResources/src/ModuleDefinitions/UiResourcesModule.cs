/*
 * Prism module that, when Prism asks it to register types, ties ResourcesView to the resources
 * region. InitializeModule does nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResources.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResources.ModuleDefinitions
{
    /// <summary>
    /// Modul Ressourcen
    /// </summary>
    public class UiResourcesModule : ModuleBase
    {
        public UiResourcesModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {

        }

        protected override void InitializeModule()
        {

        }

        protected override void RegisterTypes()
        {
            // Uses Prism view discovery, so the region creates and shows a ResourcesView itself
            // once the named region appears.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiResourcesRegion, typeof(ResourcesView));
        }
    }
}
