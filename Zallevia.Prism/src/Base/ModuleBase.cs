using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Zallevia.Prism.Base
{
    /// <summary>
    /// Generic prism module. The Register method can be overridden in order
    /// to register custom types in the container or to perform tasks during
    /// the module initialization process.
    /// </summary>
    public abstract class ModuleBase : IModule
    {
        #region Initialize
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Types are registered before InitializeModule runs, so InitializeModule can already
            // resolve them from the container.
            RegisterTypes();
            // Overrides should do their setup here rather than in RegisterTypes.
            InitializeModule();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Called after RegisterTypes during the execution of Initialize. Can be used to perform other
        /// initialization tasks.
        /// </summary>
        protected abstract void InitializeModule();

        /// <summary>
        /// Registers the required types registered within the container during the Initialize.
        /// </summary>
        protected abstract void RegisterTypes();
        #endregion

        #region Properties
        /// <summary>
        /// Prism region manager instance (from the bootstraper)
        /// </summary>
        protected IRegionManager RegionManager { get; private set; }

        /// <summary>
        /// Prism unity container instance
        /// </summary>
        protected IUnityContainer UnityContainer { get; private set; }
        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleBase" /> class.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="regionManager">The region manager.</param>
        protected ModuleBase( IUnityContainer unityContainer,
                              IRegionManager regionManager )
        {
            // Both are kept for derived modules. They are set once here and cannot be changed
            // later.
            UnityContainer = unityContainer;
            RegionManager = regionManager;
        }
        #endregion
    }
}
