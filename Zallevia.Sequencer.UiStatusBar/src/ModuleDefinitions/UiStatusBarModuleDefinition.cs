/*
 * Registers StatusBarView with the Prism region named "UiStatusBarRegion", so the region manager
 * creates and shows that view whenever the region is displayed; module initialization itself does
 * no work.
 */
namespace Zallevia.Sequencer.UiStatusBar.ModuleDefinitions
{
    using Zallevia.Prism.Base;
    using Zallevia.Sequencer.UiStatusBar.Views;

    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;

    public class UiStatusBarModuleDefinition : ModuleBase
    {
        public UiStatusBarModuleDefinition(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
            // nothing to do
        }

        protected override void RegisterTypes()
        {
            // The view appears only in a region registered under exactly this name.
            this.RegionManager.RegisterViewWithRegion("UiStatusBarRegion", typeof(StatusBarView));
        }
    }
}
