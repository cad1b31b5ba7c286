/*
 * A Prism module that, when initialized, registers ProjectService in the Unity container as the
 * implementation of IProjectService. Because the lifetime manager is container-controlled, every
 * resolve of IProjectService from that container returns the same ProjectService instance.
 */
using Zallevia.Prism.Base;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.ServiceProjects.Service;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.ServiceProjects.ModuleDefinitions
{
    public class ProjectsModule :ModuleBase
    {
        readonly IUnityContainer _unityContainer;
        public ProjectsModule(IUnityContainer unityContainer, IRegionManager regionManager) : base( unityContainer, regionManager)
        {
            _unityContainer = unityContainer;
        }

        protected override void InitializeModule()
        {
            // Registration happens here rather than in the empty RegisterTypes, and it uses the
            // base class's UnityContainer property, not the _unityContainer field.
            UnityContainer.RegisterType<IProjectService, ProjectService>(new ContainerControlledLifetimeManager());
        }

        protected override void RegisterTypes()
        {

        }
    }
}
