/*
 * Implements the series contract by returning whatever list the business-layer series object,
 * created through BllFactory in the constructor, produces.
 */
using System.Collections.Generic;
using LSAModel;
using LSAWebService.Contract;
using LSABusiness.Business;
using LSABusiness;

namespace LSAWebService.Impl
{
    public class SeriesServiceImpl : ISeriesService
    {
        ISeriesBll m_seriesbll;
        public SeriesServiceImpl()
        {
            if (m_seriesbll == null)
                m_seriesbll = BllFactory.CreateInstance<ISeriesBll>();
        }

        /// <summary>
        /// No caching; each call goes to the business layer.
        /// </summary>
        public List<SeriesModel> GetSeries()
        {
            return m_seriesbll.GetSeries();
        }
    }
}
