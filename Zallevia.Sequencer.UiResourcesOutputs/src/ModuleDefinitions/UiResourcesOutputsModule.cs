/*
 * Puts the outputs list into the Prism shell by attaching the outputs view to its named region
 * during type registration, while module initialization itself does nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourcesOutputs.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResourcesOutputs.ModuleDefinitions
{
	public class UiResourcesOutputsModule : ModuleBase
    {
        public UiResourcesOutputsModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
        }

        protected override void RegisterTypes()
        {
            // This is Prism view discovery, so the view is created when the named region appears
            // rather than at this call.
            RegionManager.RegisterViewWithRegion(
                ViewNames.RegionNameUiResourcesOutputsRegion,
                typeof(ResourcesOutputsView)
            );
        }
    }
}
