/*
 * WCF contract returning one tool version model and a list of plugin version models to callers.
 */
using System.Collections.Generic;
using System.ServiceModel;
using LSAModel;

namespace LSAWebService.Contract
{
    [ServiceContract]
    public interface IVersionUpdate
    {
        [OperationContract]
        ToolVersionModel GetLasterToolVersion();

        [OperationContract]
        List<PluginVersionModel> GetAllPlubinVersion();
    }
}
