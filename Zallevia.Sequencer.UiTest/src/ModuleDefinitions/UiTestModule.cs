/*
 * Registers TestView with the region named by ViewNames.RegionNameUiTestRegion, so Prism's view
 * discovery creates and shows the view whenever that region is created; InitializeModule adds no
 * further setup.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiTest.Views;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiTest.ModuleDefinitions
{
    public class UiTestModule : ModuleBase
    {
        public UiTestModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
        }

        protected override void RegisterTypes()
        {
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiTestRegion, typeof(TestView));
        }
    }
}
