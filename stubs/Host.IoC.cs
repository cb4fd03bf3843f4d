// Stand-in for the host's IoC layer (Melmedex.Study.IoC): the container hands on to the Unity
// IoC container package, and the host sets the resolver that the add-in resolves from.
namespace Melmedex.Study.IoC
{
    /// <summary>The host's container, a Unity container.</summary>
    public class UnityContainer : global::Unity.UnityContainer
    {
        /// <summary>Registers TTo as the type to create for TFrom.</summary>
        public void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(this);
        }

        /// <summary>Creates the type registered for T.</summary>
        public T Resolve<T>()
        {
            return global::Unity.UnityContainerExtensions.Resolve<T>(this);
        }
    }

    /// <summary>The container that the add-in resolves its dependencies from, set by the host.</summary>
    public static class AimDependencyResolver
    {
        public static UnityContainer Resolver { get; set; }
    }
}
