/*
 * Prism module that puts the integer resources view into its named region. The base class receives
 * the Unity container and region manager and calls these hooks to do the setup: type registration
 * wires the view in, and module initialization does nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourcesIntegers.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResourcesIntegers.ModuleDefinitions
{
    public class UiResourcesIntegersModule : ModuleBase
    {
        #region Constructors

        /// <summary>
        /// Modularity.
        /// </summary>
        /// <param name="unityContainer">The <see cref="IUnityContainer"/>. </param>
        /// <param name="regionManager">The <see cref="IRegionManager"/>. </param>
        public UiResourcesIntegersModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        #endregion

        #region Public Methods and Operators

        protected override void InitializeModule()
		{
            
        }
        #endregion

        #region Methods

        protected override void RegisterTypes()
		{
            // Region view discovery creates a ResourcesIntegersView whenever the region named by
            // this constant is displayed.
            this.RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiResourcesIntegersRegion, typeof(ResourcesIntegersView));
        }

        #endregion
    }
}
