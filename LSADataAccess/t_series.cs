/*
 * Series entity with a Guid SeriesID, the id that t_solution_relation stores.
 */
namespace LSADataAccess
{
    using System;
    
    public class t_series
    {
        public System.Guid SeriesID { get; set; }
        public string SeriesType { get; set; }
        public string SeriesName { get; set; }
        public string SubSeriesName { get; set; }
        public Nullable<int> Popularity { get; set; }
        public string Brand { get; set; }
        public string Image { get; set; }
        public string SeriesUrl { get; set; }
        /// <summary>
        /// Every t_ entity has this non-nullable int Version field.
        /// </summary>
        public int Version { get; set; }
    }
}
