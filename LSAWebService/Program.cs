using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using LSAWebService.Impl;

namespace LSAWebService
{
    /// <summary>
    /// Self-host of the four LSA services; their endpoints (BasicHttpBinding, address and port)
    /// come from the application config.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            foreach (var host in Start())
            {
                foreach (var endpoint in host.Description.Endpoints)
                    Console.WriteLine("{0} listening on {1}", endpoint.Contract.Name, endpoint.Address);
            }

            // Runs until the process is stopped (Ctrl+C or kill).
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens one ServiceHost per service class and returns them open.
        /// </summary>
        public static List<ServiceHost> Start()
        {
            var hosts = new List<ServiceHost>();
            foreach (var serviceType in new[] { typeof(DeviceServiceImpl), typeof(DeviceSolutionServiceImpl), typeof(SeriesServiceImpl), typeof(VersionUpdateImpl) })
            {
                var host = new ServiceHost(serviceType);
                host.Open();
                hosts.Add(host);
            }
            return hosts;
        }
    }
}
