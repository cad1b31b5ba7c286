/*
 * Prism module that, on initialization, registers one shared DownloadSettingsStore instance and
 * maps IDownloadDialogService to DownloadDialogService in the Unity container. RegisterTypes adds
 * nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.UiDialogDownload.ServiceDefinitions;
using Zallevia.Sequencer.UiDialogDownload.ViewModels;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiDialogDownload.ModuleDefinitions
{
    public class UiDialogDownloadModule : ModuleBase
    {
        public UiDialogDownloadModule(IUnityContainer unityContainer, IRegionManager regionManager) : base(unityContainer, regionManager)
        {
        }

        protected override void InitializeModule()
        {
            // One store for the whole program, so the settings persist between dialog openings.
            UnityContainer.RegisterInstance(new DownloadSettingsStore());
            // Without a lifetime manager, Unity creates a new DownloadDialogService on each
            // resolve. Any state that must last between openings belongs in the store registered
            // above.
            UnityContainer.RegisterType<IDownloadDialogService, DownloadDialogService>();
        }

        protected override void RegisterTypes()
        {

        }
    }
}
