// Stand-in for the old Microsoft.Practices.Unity registration the program calls, handing on to Unity 5.
// Consumers add the global usings Unity and Unity.Lifetime; everything else binds to Unity 5 itself.
using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Unity
{
    public static class UnityContainerExtensions
    {
        /// <summary>
        /// As the old Unity did: one instance of TTo serves both TFrom and TTo. The lifetime sits on
        /// TTo, and TFrom maps onto that registration.
        /// </summary>
        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, ContainerControlledLifetimeManager lifetimeManager) where TTo : TFrom
        {
            container.RegisterType<TTo>(lifetimeManager);
            return container.RegisterType<TFrom, TTo>();
        }
    }
}
