/*
 * Links a series, a solution type and a solution by their Guid ids; with no navigation properties,
 * rows are matched on the ids.
 */
namespace LSADataAccess
{
    using System;
    
    public class t_solution_relation
    {
        public int RelationID { get; set; }
        public System.Guid SeriesID { get; set; }
        public System.Guid SolutionTypeID { get; set; }
        public System.Guid SolutionID { get; set; }
        public int Version { get; set; }
    }
}
