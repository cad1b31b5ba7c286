/*
 * Prism module for the CAD view: construction is left to ModuleBase, initialization does nothing,
 * and type registration attaches CadContainerView to the region named by
 * ViewNames.RegionNameUiCADModel.
 */
using System.Diagnostics.CodeAnalysis;
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiCADModel.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiCADModel.ModuleDefinitions
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    public class UiCADModelModule : ModuleBase
    {

        public UiCADModelModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
        }

        protected override void RegisterTypes()
        {
            // Prism view discovery creates CadContainerView when this named region is created.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiCADModel, typeof(CadContainerView));
        }
    }
}
