/*
 * Contract for reading the newest tool version and each plugin's latest version.
 */
using System.Collections.Generic;
using LSAModel;

namespace LSABusiness.Business
{
    public interface IVersionUpdateBll
    {
        ToolVersionModel GetLasterToolVersion();

        List<PluginVersionModel> GetAllPlubinVersion();
         
    }
}
