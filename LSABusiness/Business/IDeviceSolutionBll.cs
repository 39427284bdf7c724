/*
 * Contract for fetching solutions by device type, series name and sub-series name.
 */
using LSAModel;
using System.Collections.Generic;

namespace LSABusiness.Business
{
    public interface IDeviceSolutionBll
    {
        List<SolutionModel> GetDeviceSolutions(string deviceType, string SeriesName, string SubSeriesName);
         
    }
}
