using Zallevia.Prism.Base;
using Zallevia.Sequencer.UiSequence.Views;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Zallevia.Sequencer.Shared.Names;

namespace Zallevia.Sequencer.UiSequence.ModuleDefinitions
{
    /// <summary>
    /// This class allows Prism to identify the module. The class implements IModule.
    /// It defines methods that are called when a module is registered in a system and when the module is actually
    /// initialized by Prism. Prism invokes this class to load modules at start-up.
    /// Once the module is loaded, the container finds and invokes an Initialize method that defines all the actions
    /// onces the module is loaded.
    /// The Intialize method does the following:
    /// Obtain a reference to the Unity DI container from the other services.
    /// Register with the container all the available services
    /// Adds a view to the region
    /// Registers a default view for a region including a view type.
    /// </summary>
    public class UiSequencesModule : ModuleBase
    {
        /// <summary>
        /// Constructor of the UiSequencesModule. Sets all relevatnt references for container and regionManager.
        /// </summary>
        /// <param name="unityContainer">The unityContainer - Dependency Injection Container.</param>
        /// <param name="regionManager">The regionManager, a Prism component that serves as a link to screens or contents.
        ///It allows to easily create complex and dynamic user interfaces that seamlessly swap any number of views
        ///in and out of the UI areas called regions. You can also generate a view instance through a view discovery approach,
        ///in which views are located and added automatically, or through view injection, in which code programmatically
        ///creates the appropriate view. Lastly, the RegionManager stores a RegionName for each region added.</param>
        public UiSequencesModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        /// <summary>
        /// Method, that allows to perform any actions that might be needed after the registration
        /// of modules ere completed.
        /// </summary>
        protected override void InitializeModule()
        {
        }

        /// <summary>
        /// Register View/ViewModels with specific names.
        /// </summary>
        protected override void RegisterTypes()
        {
            // View discovery: Prism creates SequenceView itself when the region named by
            // ViewNames.RegionNameUiSequenceRegion is created, so the region does not have to
            // exist yet when this module registers. The view is placed there automatically, not
            // injected in code. This registration is all the module sets up; InitializeModule adds
            // nothing further, so any other wiring the view needs has to come from the view or the
            // container.
            RegionManager.RegisterViewWithRegion(ViewNames.RegionNameUiSequenceRegion, typeof(SequenceView));
        }
    }
}
