/*
 * Prism module whose initialization registers ResourceInfoDialogService as Unity's implementation
 * of IResourceInfoDialogService, while RegisterTypes adds nothing.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.UiResourceInfoDialog.ServiceDefinitions;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiResourceInfoDialog.ModuleDefinitions
{
    public class UiResourceInfoDialogModule : ModuleBase
    {
        public UiResourceInfoDialogModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
            {
            }

        protected override void InitializeModule()
        {
            // No lifetime manager is given, so Unity's default transient lifetime applies and each
            // resolve builds a new service with its own view model.
            UnityContainer.RegisterType<IResourceInfoDialogService, ResourceInfoDialogService>();
        }

        protected override void RegisterTypes()
        {
        }
    }
}
