/*
 * Prism module that places the CNC resource list view into its named region when the module
 * registers its types. Module initialization does nothing, so registering the view is all the
 * module does.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourcesCnc.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResourcesCnc.ModuleDefinitions
{
    public class UiResourcesCncsModule : ModuleBase
    {
        public UiResourcesCncsModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager){}

        protected override void InitializeModule(){}

        protected override void RegisterTypes()
        {
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiResourcesCncsRegion, typeof(ResourcesCncView));
        }
    }
}
