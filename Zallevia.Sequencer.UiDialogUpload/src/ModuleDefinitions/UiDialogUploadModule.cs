using Zallevia.Prism.Base;
using Zallevia.Sequencer.UiDialogUpload.ServiceDefinitions;
using Zallevia.Sequencer.UiDialogUpload.ViewModels;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiDialogUpload.ModuleDefinitions
{
    /// <summary>
    /// Module class for project upload module.
    /// </summary>
    public class UiDialogUploadModule: ModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UiDialogUploadModule"/> class.
        /// </summary>
        /// <param name="unityContainer"></param>
        /// <param name="regionManager"></param>
        public UiDialogUploadModule(IUnityContainer unityContainer, IRegionManager regionManager)
            : base(unityContainer, regionManager)
        {
        }

        /// <summary>
        /// Overrides the method <see cref="InitializeModule"/> of the base class. 
        /// </summary>
        protected override void InitializeModule()
        {
            // RegisterInstance keeps this one store in the container, so every resolution of
            // UploadSettingsStore gets the same object and its settings persist between dialog
            // openings.
            UnityContainer.RegisterInstance(new UploadSettingsStore());
            // No lifetime manager is given, so each resolution of IUploadDialogService creates a
            // new UploadDialogService.
            UnityContainer.RegisterType<IUploadDialogService, UploadDialogService>();
        }

        /// <summary>
        /// Overrides the method <see cref="RegisterTypes"/> of the base class. 
        /// </summary>
        protected override void RegisterTypes()
        {
        }
    }
}
