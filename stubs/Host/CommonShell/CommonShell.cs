// Stand-in for the host shell's composition services (BelneLia.Visualisation.CommonShell, in
// VALVARIA.UI.Infrastructure): the screen factory catalog, the view registry and routed events.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Events;
using Unity;

namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// Screen types by key, created on request.
    /// </summary>
    public interface IScreenFactoryCatalog
    {
        void RegisterScreenFactory(string key, Type screenType);

        /// <summary>
        /// Creates the screen registered under key.
        /// </summary>
        object CreateScreen(string key);
    }

    /// <summary>
    /// The shell's registry of views; modules receive it.
    /// </summary>
    public interface ICommonShellViewRegistry
    {
    }

    /// <summary>
    /// Creates screens through the container.
    /// </summary>
    public class ScreenFactoryCatalog : IScreenFactoryCatalog
    {
        private readonly IUnityContainer _container;
        private readonly Dictionary<string, Type> _screenTypes = new Dictionary<string, Type>();

        public ScreenFactoryCatalog(IUnityContainer container)
        {
            _container = container;
        }

        public void RegisterScreenFactory(string key, Type screenType)
        {
            _screenTypes[key] = screenType;
        }

        public object CreateScreen(string key)
        {
            return _container.Resolve(_screenTypes[key]);
        }
    }

    public class CommonShellViewRegistry : ICommonShellViewRegistry
    {
    }

    /// <summary>
    /// How a routed event travels.
    /// </summary>
    public enum CompositeEventRoutingStrategy
    {
        Direct,
        Broadcast
    }

    /// <summary>
    /// An event published through the event aggregator with a routing strategy.
    /// </summary>
    public class RoutedCompositePresentationEvent<TPayload> : CompositePresentationEvent<TPayload>
    {
        public CompositeEventRoutingStrategy RoutingStrategy { get; set; }
    }
}
