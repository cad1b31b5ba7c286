using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourcesFlags.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResourcesFlags.ModuleDefinitions
{/// <summary>
/// Handles the initialization of the UI Flags Modul
/// </summary>
    public class UiResourcesFlagsModule : ModuleBase
    {
        /// <summary>
        /// Initializes the Modul
        /// </summary>
        public UiResourcesFlagsModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        /// <summary>
        /// Wird nach Initialisierung des Moduls aufgerufen.
        /// </summary>
        protected override void InitializeModule()
        {

        }

        /// <summary>
        /// Registriert die View in dessen Region.
        /// </summary>
        protected override void RegisterTypes()
        {
            // The view is created by the region manager when the region named by
            // ViewNames.RegionNameUiResourcesFlagsRegion is displayed, not at module load.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiResourcesFlagsRegion, typeof(ResourcesFlagsView));    
        }

    }
}
