/*
 * Builds the solution list of one device series. It reads the matching series rows first, then
 * their relation rows, then the solutions and solution types those relations name, and joins them
 * in memory with one model per relation. All four reads through m_db finish before the loop, so
 * the loop does only in-memory lookups.
 */
using LSAModel;
using System.Collections.Generic;
using System.Linq;

namespace LSABusiness.BusinessImpl
{
    using LSADataAccess;
    using LSALogger;

    public partial class DeviceSolutionBll
    {
        /// <summary>
        /// 获取机型系列的所有解决方案: one SolutionModel per t_solution_relation row of the matching
        /// t_series rows, joined with the t_solutions and t_solutionstype rows it points at.
        /// </summary>
        public List<SolutionModel> GetDeviceSolutions(string deviceType, string SeriesName, string SubSeriesName)
        {
            LogHelper.Instance.InfoFormat("{0}::GetDeviceSolutions() Start", className);

            var series = m_db.Select<t_series>(n => n.SeriesType == deviceType && n.SeriesName == SeriesName && n.SubSeriesName == SubSeriesName);
            var seriesIDs = series.Select(n => n.SeriesID).ToList();
            // Each relation's SeriesID is one of seriesIDs, so the First lookup in the loop always
            // finds its series row.
            var relations = m_db.Select<t_solution_relation>(n => seriesIDs.Contains(n.SeriesID));
            var solutionIDs = relations.Select(n => n.SolutionID).ToList();
            // The ID lists may repeat values, for example two relations that share a type;
            // Contains matches each row once either way.
            var solutionTypeIDs = relations.Select(n => n.SolutionTypeID).ToList();
            var solutions = m_db.Select<t_solutions>(n => solutionIDs.Contains(n.SolutionID));
            var solutionTypes = m_db.Select<t_solutionstype>(n => solutionTypeIDs.Contains(n.SolutionTypeID));

            var solutionModels = new List<SolutionModel>();
            // Two relations that point at the same solution give two models, so the list has
            // exactly one entry per relation row.
            foreach (var relation in relations)
            {
                var seriesRow = series.First(n => n.SeriesID == relation.SeriesID);
                var solution = solutions.FirstOrDefault(n => n.SolutionID == relation.SolutionID);
                var solutionType = solutionTypes.FirstOrDefault(n => n.SolutionTypeID == relation.SolutionTypeID);

                // The solution's own fields (ID, name, popularity, publish date, url) by name.
                SolutionModel model = ReflectionModel.Convert<t_solutions, SolutionModel>(solution);
                model.SeriesID = seriesRow.SeriesID;
                model.SeriesType = seriesRow.SeriesType;
                model.SeriesName = seriesRow.SeriesName;
                model.SubSeriesName = seriesRow.SubSeriesName;
                // The IDs come from the relation, so they are set even when no solution or type
                // row matched it.
                model.SolutionID = relation.SolutionID;
                model.SolutionTypeID = relation.SolutionTypeID;
                // Without a matching type row, ParentID, SolutionType and SubSolutionType keep
                // whatever values Convert left in the model.
                if (solutionType != null)
                {
                    model.ParentID = solutionType.ParentID;
                    model.SolutionType = solutionType.SolutionType;
                    model.SubSolutionType = solutionType.SubSolutionType;
                }
                solutionModels.Add(model);
            }

            LogHelper.Instance.InfoFormat("{0}::GetDeviceSolutions() End", className);

            return solutionModels;
        }
    }
}
