/*
 * WCF contract with one operation that returns the full series list.
 */
using System.Collections.Generic;
using System.ServiceModel;
using LSAModel;

namespace LSAWebService.Contract
{
    [ServiceContract]
    public interface ISeriesService
    {
        [OperationContract]
        List<SeriesModel> GetSeries();
    }
}
