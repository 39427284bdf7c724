/*
 * WCF contract returning solutions that match a device type, series name and subseries name.
 */
using System.Collections.Generic;
using System.ServiceModel;
using LSAModel;

namespace LSAWebService.Contract
{
    [ServiceContract]
    public interface IDeviceSolutionService
    {
        [OperationContract]
        List<SolutionModel> GetDeviceSolutions(string deviceType, string SeriesName, string SubSeriesName);
    }
}
