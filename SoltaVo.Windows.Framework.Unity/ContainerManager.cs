using System.Collections.Generic;

namespace SoltaVo.Windows.Framework.Unity
{
    /// <summary>
    /// Process-wide registry of shared services by name: the host registers them, plug-ins look
    /// them up under the same names.
    /// </summary>
    public class ContainerManager
    {
        private static readonly ContainerManager instance = new ContainerManager();

        private readonly Dictionary<string, object> services = new Dictionary<string, object>();

        private ContainerManager()
        {
        }

        public static ContainerManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Registers the service under the name; a second registration under a name replaces the first.
        /// </summary>
        public void RegisterService(string serviceName, object service)
        {
            lock (services)
            {
                services[serviceName] = service;
            }
        }

        /// <summary>
        /// The service registered under the name, or null when there is none.
        /// </summary>
        public object GetService(string serviceName)
        {
            object service;
            lock (services)
            {
                services.TryGetValue(serviceName, out service);
            }
            return service;
        }

        /// <summary>
        /// The service registered under the name as T, or null when there is none or it is no T.
        /// </summary>
        public T GetService<T>(string serviceName) where T : class
        {
            return GetService(serviceName) as T;
        }
    }
}
