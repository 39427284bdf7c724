/*
 * Implements the version contract as a thin pass-through: the constructor obtains a business-layer
 * version object from BllFactory, and both operations return its results unchanged.
 */
using System.Collections.Generic;
using LSABusiness.Business;
using LSABusiness;
using LSAModel;
using LSAWebService.Contract;

namespace LSAWebService.Impl
{
    public class VersionUpdateImpl : IVersionUpdate
    {
        /// <summary>
        /// Set only in the constructor; both operations depend on it.
        /// </summary>
        IVersionUpdateBll versionbll;
        public VersionUpdateImpl()
        {
            if (versionbll == null)
                versionbll = BllFactory.CreateInstance<IVersionUpdateBll>();
        }

        public ToolVersionModel GetLasterToolVersion()
        {
            return versionbll.GetLasterToolVersion();
        }

        public List<PluginVersionModel> GetAllPlubinVersion()
        {
            return versionbll.GetAllPlubinVersion();
        }
    }
}
