using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// The one registry of the game's services, each found by the type it was added under. Adding
    /// again under the same type replaces the service.
    /// </summary>
    public class ServiceLocator
    {
        private static readonly ServiceLocator instance = new ServiceLocator();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static ServiceLocator Instance
        {
            get { return instance; }
        }

        public void AddService<T>(T service)
        {
            services[typeof(T)] = service;
        }

        public T GetService<T>()
        {
            object service;
            return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }
    }
}
