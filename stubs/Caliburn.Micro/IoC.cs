// Stand-in for Caliburn.Micro, written for this project: the static service locator.
// No WPF types here, so it loads under Mono in tests.
using System;

namespace Caliburn.Micro
{
    /// <summary>
    /// Static service locator. The bootstrapper (or a test) sets <see cref="GetInstance"/>.
    /// </summary>
    public static class IoC
    {
        /// <summary>
        /// Resolves a service by type and optional key. Set by BootstrapperBase.Initialize.
        /// </summary>
        public static Func<Type, string, object> GetInstance = (service, key) =>
        {
            throw new InvalidOperationException("IoC is not initialized.");
        };

        /// <summary>
        /// Resolves a service of type T.
        /// </summary>
        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }
}
