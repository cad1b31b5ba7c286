/*
 * Registers SelectionView with the selection region as a Prism module; the module has no start-up
 * work of its own.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiSelection.Views;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiSelection.ModuleDefinitions
{
    public class UiSelectionModule : ModuleBase
    {
        public UiSelectionModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {

        }

        protected override void InitializeModule()
        {

        }

        protected override void RegisterTypes()
        {
            // Prism creates SelectionView whenever the named region appears, so the region does
            // not need to exist yet when this runs.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiSelectionRegion, typeof(SelectionView));
        }
    }
}
