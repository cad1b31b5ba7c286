/*
 * Places the layout sequence content view in the application shell through Prism's region manager.
 * The constructor passes the Unity container and region manager to the base module, and
 * RegisterTypes ties the view type to its named region. When the view is later created, it
 * connects itself to its view model.
 */
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiLayoutSequenceContent.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Zallevia.Prism.Base;

namespace Zallevia.Sequencer.UiLayoutSequenceContent.ModuleDefinitions
{
    public class UiLayoutSequenceContentRegion : ModuleBase
    {
        /// <summary>
        /// Initializes module 
        /// </summary>
        public UiLayoutSequenceContentRegion(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
            
        }

        /// <summary>
        /// Initializes Module
        /// </summary>
        protected override void InitializeModule()
        {
        }

        /// <summary>
        /// Registers needed Types/Views
        /// </summary>
        protected override void RegisterTypes()
        {
            // Registers the view type rather than an instance, so Prism creates the view when the
            // named region is first shown.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiSequenceLayoutContentRegion, typeof(LayoutSequenceContentView));
        }
    }
}
