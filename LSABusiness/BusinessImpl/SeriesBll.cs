/*
 * Reads all series records through a DataAccessorHelper created per instance, then sorts them and
 * maps them to SeriesModel by same-named property copy, with start and end log lines.
 */
using LSAModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LSABusiness.BusinessImpl
{
    using LSADataAccess;
    using LSALogger;
    using Business;

    public class SeriesBll : ISeriesBll
    {
        //在构造函数中初始化数据库对象  
        DataAccessorHelper m_db = null;
        readonly string className = typeof(SeriesBll).FullName;

        /// <summary>
        ///  在构造函数中初始化数据库对象
        /// </summary>
        public SeriesBll()
        {
            if (m_db == null)
            {
                m_db = new DataAccessorHelper();
            }
        }


        /// <summary>
        /// 获取LSAContext数据库中t_series表所有记录
        /// </summary>
        /// <returns></returns>
        public List<SeriesModel> GetSeries()
        {
            LSALogger.LogHelper.Instance.InfoFormat("{0}::GetSeries() Start", className);

            // Sorting by SeriesName, then SubSeriesName keeps the sub-series of one series next to
            // each other; an empty table yields an empty list, not null.
            var series = from n in m_db.Select<t_series>()
                       orderby n.SeriesName, n.SubSeriesName
                          select n;

             List<SeriesModel> subSeriesModelList = ReflectionModel.Convert<t_series, SeriesModel>(series);

             LSALogger.LogHelper.Instance.InfoFormat("{0}::GetSeries() End", className);

             return subSeriesModelList;
        }
    }
}
