using System.Windows;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Prism.Base;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Zallevia.Sequencer.UiToolBar.Views;

namespace Zallevia.Sequencer.UiToolBar.ModuleDefinitions
{
    /// <summary>
    /// Module definition
    /// </summary>
    public class UiToolBarModule : ModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the UiToolBarModule class.
        /// </summary>
        /// <param name = "unityContainer">Unity container.</param>
        /// <param name = "regionManager">Region manager</param>
        public UiToolBarModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        /// <summary>
        /// Initializes the module
        /// </summary>
        protected override void InitializeModule()
        {
        }

        /// <summary>
        /// Register unity types
        /// </summary>
        protected override void RegisterTypes()
        {
            //Toolbar
            this.RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiToolBarRegion, typeof(ToolBarView));
        }
    }
}
