/*
 * Serves solution lookups by passing the filter strings to a business-layer object from BllFactory
 * and returning its list unchanged.
 */
using System.Collections.Generic;
using LSAModel;
using LSAWebService.Contract;
using LSABusiness.Business;
using LSABusiness;

namespace LSAWebService.Impl
{
    public class DeviceSolutionServiceImpl : IDeviceSolutionService
    {
        IDeviceSolutionBll solutionbll;
        public DeviceSolutionServiceImpl()
        {
            if (solutionbll == null)
                solutionbll = BllFactory.CreateInstance<IDeviceSolutionBll>();
        }

        /// <summary>
        /// No checks are made here; null or empty filters reach the business layer as given.
        /// </summary>
        public List<SolutionModel> GetDeviceSolutions(string deviceType, string SeriesName, string SubSeriesName)
        {
            return solutionbll.GetDeviceSolutions(deviceType, SeriesName, SubSeriesName);
        }
    }
}
