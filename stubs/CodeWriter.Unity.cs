// Small working replacement for the maker's CodeWriter.Unity library, written from its callers
// here: a service locator keyed by type.
namespace CodeWriter.Unity
{
    using System;
    using System.Collections.Generic;

    public static class Locator
    {
        private static readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();

        /// <summary>
        /// Registering a type again replaces the earlier instance.
        /// </summary>
        public static void Register<T>(T service)
        {
            m_services[typeof(T)] = service;
        }

        public static T Resolve<T>()
        {
            object service;
            if (!m_services.TryGetValue(typeof(T), out service))
                throw new InvalidOperationException(typeof(T).FullName + " is not registered");
            return (T)service;
        }
    }
}
