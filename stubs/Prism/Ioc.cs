// Stand-in for the Prism library (not served by NuGet here): the container abstractions that the
// modules and views use, written from their callers.
using Prism.Dialogs;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    /// <summary>
    /// Holds the one container of the program.
    /// </summary>
    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; private set; }
        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(IContainerExtension containerExtension)
        {
            Current = containerExtension;
        }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider containerProvider) => (T)containerProvider.Resolve(typeof(T));
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom =>
            registry.Register(typeof(TFrom), typeof(TTo), name);

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) =>
            registry.RegisterInstance(typeof(T), instance);

        /// <summary>
        /// The view is registered under the dialog name, its view model as the IDialogAware of that name.
        /// </summary>
        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name)
            where TViewModel : IDialogAware =>
            registry.Register(typeof(object), typeof(TView), name).Register(typeof(IDialogAware), typeof(TViewModel), name);
    }
}

namespace Prism.Container.Unity
{
    using global::Unity;
    using Prism.Ioc;

    /// <summary>
    /// The container of the program over the Unity container; registrations after the first
    /// resolve take effect for later resolves.
    /// </summary>
    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public UnityContainerExtension()
        {
            _container.RegisterInstance<IContainerExtension>(this);
            _container.RegisterInstance<IContainerProvider>(this);
            _container.RegisterInstance<IContainerRegistry>(this);
        }

        public object Resolve(Type type) => _container.Resolve(type);

        public object Resolve(Type type, string name) => _container.Resolve(type, name);

        public IContainerRegistry Register(Type from, Type to)
        {
            _container.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            _container.RegisterType(from, to, name);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            _container.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, instance);
            return this;
        }
    }
}

namespace Prism.Modularity
{
    using Prism.Ioc;

    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }
}
