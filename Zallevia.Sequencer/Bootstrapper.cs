/*
 * Builds the Unity container the whole program shares and brings up Prism modules by resolving
 * them from it. CreateContainer registers one event aggregator under two types and a region
 * manager that asks the container for views. It also points Prism's view model locator at the same
 * container, so auto-wired views get view models whose dependencies are injected.
 * InitializeModules then resolves each module type and calls Initialize in the order of the
 * sequence it is given, so a module can rely on registrations made by the modules before it but
 * not by those after it. The locator factory is static, so the last container created serves every
 * auto-wired view.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Zallevia.Sequencer.ServiceApplicationShutdownTask.ModuleDefinition;
using Zallevia.Sequencer.ServiceFilemanagement.ModuleDefinitions;
using Zallevia.Sequencer.ServicePlcCommunication.ModuleDefinitions;
using Zallevia.Sequencer.ServiceProjects.ModuleDefinitions;
using Zallevia.Sequencer.ServiceScanNetwork.ModuleDefinitions;
using Zallevia.Sequencer.UiDialogDownload.ModuleDefinitions;
using Zallevia.Sequencer.UiDialogUpload.ModuleDefinitions;
using Zallevia.Sequencer.UiLayoutSequenceContent.ModuleDefinitions;
using Zallevia.Sequencer.UiMainLayout.ModuleDefinitons;
using Zallevia.Sequencer.UiSelection.ModuleDefinitions;
using Zallevia.Sequencer.UiSequence.ModuleDefinitions;
using Zallevia.Sequencer.UiResourceInfoDialog.ModuleDefinitions;
using Zallevia.Sequencer.UiResources.ModuleDefinitions;
using Zallevia.Sequencer.UiResourcesCnc.ModuleDefinitions;
using Zallevia.Sequencer.UiResourcesFlags.ModuleDefinitions;
using Zallevia.Sequencer.UiResourcesInputs.ModuleDefinitions;
using Zallevia.Sequencer.UiResourcesIntegers.ModuleDefinitions;
using Zallevia.Sequencer.UiResourcesOutputs.ModuleDefinitions;
using Zallevia.Sequencer.UiResourcesReals.ModuleDefinitions;
using Zallevia.Sequencer.UiResourcesTimers.ModuleDefinitions;
using Zallevia.Sequencer.UiOffsetTable.ModuleDefinitions;
using Zallevia.Sequencer.UiPallete.ModuleDefinitions;
using Zallevia.Sequencer.UiPositionTable.ModuleDefinitions;
using Zallevia.Sequencer.UiStatusBar.ModuleDefinitions;
using Zallevia.Sequencer.UiTeach.ModuleDefinitions;
using Zallevia.Sequencer.UiCADModel.ModuleDefinitions;
using Zallevia.Sequencer.UiTest.ModuleDefinitions;
using Zallevia.Sequencer.UiToolBar.ModuleDefinitions;

namespace Zallevia.Sequencer
{
    /// <summary>
    /// Builds the container and initializes the modules. Touches no WPF type itself, so the
    /// service side runs without WPF too.
    /// </summary>
    public static class Bootstrapper
    {
        /// <summary>
        /// Modules that register services, in load order.
        /// </summary>
        public static readonly Type[] ServiceModules =
        {
            typeof(ProjectsModule),
            typeof(FilemanagementModule),
            typeof(PlcCommunicationModule),
            typeof(NetworkScanModule),
            typeof(ApplicationShutdownTaskServiceModule),
            typeof(UiResourceInfoDialogModule),
            typeof(UiDialogUploadModule),
            typeof(UiDialogDownloadModule)
        };

        /// <summary>
        /// Modules that register views, in load order; the main layout comes last, so its nested
        /// regions find every registration.
        /// </summary>
        public static readonly Type[] ViewModules =
        {
            typeof(UiSequencesModule),
            typeof(UiTestModule),
            typeof(UiResourcesOutputsModule),
            typeof(UiResourcesIntegersModule),
            typeof(UiResourcesFlagsModule),
            typeof(UiResourcesCncsModule),
            typeof(UiResourcesRealsModule),
            typeof(UiResourcesInputsModule),
            typeof(UiResourcesTimersModule),
            typeof(UiResourcesModule),
            typeof(UiPositionTableModule),
            typeof(UiTeachModule),
            typeof(UiOffsetTableModule),
            typeof(UiPalleteModule),
            typeof(UiCADModelModule),
            typeof(UiLayoutSequenceContentRegion),
            typeof(UiSelectionModule),
            typeof(UiToolBarModule),
            typeof(UiStatusBarModuleDefinition),
            typeof(UiMainLayoutModule)
        };

        /// <summary>
        /// The container with one event aggregator (as IEventAggregator and EventAggregator), one
        /// region manager whose views come from the container, and the view models of auto-wired
        /// views resolved from it.
        /// </summary>
        public static IUnityContainer CreateContainer()
        {
            IUnityContainer container = new UnityContainer();
            // The same instance is registered under the interface and under the concrete class.
            // Without the second registration, Unity would build a fresh EventAggregator for each
            // request of the concrete type, and events published there would never reach
            // subscribers of IEventAggregator.
            var eventAggregator = new EventAggregator();
            container.RegisterInstance<IEventAggregator>(eventAggregator);
            container.RegisterInstance(eventAggregator);
            // The lambda captures the container itself, so views that regions create later are
            // resolved with the registrations that modules add after this point.
            container.RegisterInstance<IRegionManager>(new RegionManager(type => container.Resolve(type)));
            // This is a process-wide setting: every view that calls AutoWireViewModelChanged gets
            // its view model from this container, and calling CreateContainer again replaces the
            // factory for all of them.
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => container.Resolve(type));
            return container;
        }

        /// <summary>
        /// Resolving rather than constructing lets each module receive its constructor arguments
        /// from the container. A type that does not implement IModule throws InvalidCastException
        /// at its turn, after the modules before it have already run Initialize.
        /// </summary>
        public static void InitializeModules(IUnityContainer container, IEnumerable<Type> moduleTypes)
        {
            foreach (Type moduleType in moduleTypes)
            {
                ((IModule)container.Resolve(moduleType)).Initialize();
            }
        }
    }
}
