using Zallevia.Prism.Base;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiTeach.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiTeach.ModuleDefinitions
{
    /// <summary>
    ///     This module provides the UI and the function for a teach tool with all necessary function to control and
    ///     operate the system.
    /// </summary>
    public class UiTeachModule : ModuleBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="UiTeachModule"/> class.
        /// </summary>
        /// <param name="unityContainer">IoC container to register all types of this module</param>
        /// <param name="regionManager">Regionmanager to register the views into region</param>
        public UiTeachModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }

        /// <inheritdoc />
        protected override void InitializeModule()
        {
        }

        /// <inheritdoc />
        protected override void RegisterTypes()
        {
            // The view is registered by type, so Prism creates it through the container and adds
            // it only when the teach region appears. The region therefore need not exist yet while
            // the module loads.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiTeachRegion, typeof(TeachView));
        }
    }
}
