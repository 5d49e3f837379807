// Small stand-in replacement of the CommonServiceLocator library, written for this project.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Hands out instances from whatever container stands behind it.
    /// </summary>
    public interface IServiceLocator : IServiceProvider
    {
        object GetInstance(Type serviceType, string key);

        TService GetInstance<TService>();
    }

    /// <summary>
    /// Returns the locator that <see cref="ServiceLocator.Current"/> hands out.
    /// </summary>
    public delegate IServiceLocator ServiceLocatorProvider();

    /// <summary>
    /// Process-wide access to the locator that the application's start has set.
    /// </summary>
    public static class ServiceLocator
    {
        private static ServiceLocatorProvider currentProvider;

        public static IServiceLocator Current
        {
            get
            {
                if (currentProvider == null)
                {
                    throw new InvalidOperationException("ServiceLocationProvider must be set.");
                }

                return currentProvider();
            }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            currentProvider = newProvider;
        }
    }
}
