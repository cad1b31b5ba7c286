/*
 * Prism module for the inputs resource editor: when its types are registered it ties
 * ResourcesInputsView to the named inputs region, and module initialization adds nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourcesInputs.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResourcesInputs.ModuleDefinitions
{
    public class UiResourcesInputsModule : ModuleBase
    {

        public UiResourcesInputsModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
        }


        protected override void RegisterTypes()
        {
            // With view discovery, the region manager creates the view itself once that region
            // appears.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiResourcesInputsRegion, typeof(ResourcesInputsView));
        }



    }
}
