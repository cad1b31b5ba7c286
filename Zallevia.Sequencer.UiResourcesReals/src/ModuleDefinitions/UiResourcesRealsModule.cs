/*
 * Registers the reals list view with its named region when the module registers its types. Module
 * initialization does nothing else.
 */
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.UiResourcesReals.Views;
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourcesReals.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;

namespace Zallevia.Sequencer.UiResourcesReals.ModuleDefinitions
{
    public class UiResourcesRealsModule : ModuleBase
    {
        public UiResourcesRealsModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
        }

        protected override void RegisterTypes()
        {
            // Passing the view type rather than an instance lets Prism create the view through the
            // container when that region appears.
            RegionManager.RegisterViewWithRegion(
                ViewNames.RegionNameUiResourcesRealsRegion,
                typeof(ResourcesRealsView));
        }
    }
}
