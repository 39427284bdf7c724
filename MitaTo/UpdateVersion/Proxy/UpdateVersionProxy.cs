/*
 * WCF client for the IVersionUpdate contract. Each method forwards straight to the channel that
 * ClientBase opens, and the parameterless constructor reads its endpoint from application
 * configuration.
 */
using LSAModel;
using LSAWebService.Contract;
using System.Collections.Generic;
using System.ServiceModel;

namespace MitaTo.UpdateVersion.Proxy
{
    public class UpdateVersionProxy : ClientBase<IVersionUpdate>, IVersionUpdate
    {
        public UpdateVersionProxy() { }

        /// <summary>
        /// Lets callers set the binding and address in code instead of configuration.
        /// </summary>
        public UpdateVersionProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public List<PluginVersionModel> GetAllPlubinVersion()
        {
            return Channel.GetAllPlubinVersion();
        }

        public ToolVersionModel GetLasterToolVersion()
        {
            return Channel.GetLasterToolVersion();
        }
    }
}
