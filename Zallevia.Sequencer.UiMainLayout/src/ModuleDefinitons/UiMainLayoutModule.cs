using Zallevia.Prism.Base;
using Zallevia.Sequencer.UiMainLayout.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Zallevia.Sequencer.Shared.Names;

namespace Zallevia.Sequencer.UiMainLayout.ModuleDefinitons
{
    /// <summary>
    /// Module whose only work is placing MainLayoutView in the shell content region.
    /// </summary>
    public class UiMainLayoutModule : ModuleBase
    {
        #region Constructors

        public UiMainLayoutModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {

        }

        #endregion Constructors

        #region Methods

        protected override void InitializeModule()
        {
        }

        /// <summary>
        /// Prism creates the view when the shell's content region appears, not at registration
        /// time.
        /// </summary>
        protected override void RegisterTypes()
        {
            //Register the Main Layout at the shell content region to display the Main Layout view for the application
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiShellContentRegion,typeof(MainLayoutView));
        }

        #endregion Methods
    }
}
