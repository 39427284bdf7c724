/*
 * Contract for reading every series record as a SeriesModel list.
 */
using LSAModel;
using System.Collections.Generic;

namespace LSABusiness.Business
{
    public interface ISeriesBll
    {
        List<SeriesModel> GetSeries();
         
    }
}
