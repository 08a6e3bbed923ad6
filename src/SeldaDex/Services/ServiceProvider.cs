using System.Collections.Generic;

namespace SeldaDex.Services {
    /// <summary>
    /// Holds the game's services by name. A service asked for by a name that is not registered yet
    /// is created, initialised and registered on the spot.
    /// </summary>
    public class ServiceProvider {
        public static ServiceProvider Instance { get; } = new ServiceProvider();

        private Dictionary<string, object> services;

        private ServiceProvider() {
            services = new Dictionary<string, object>();
        }

        public void RegisterService(string name, object service) {
            services[name] = service;
        }

        public T ProvideService<T>(string name) where T : class, new() {
            if (services.TryGetValue(name, out object service)) {
                return service as T;
            }
            T created = new T();
            (created as EmptyService)?.InitService();
            services[name] = created;
            return created;
        }
    }
}
