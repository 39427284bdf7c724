/*
 * Solution entity with a Guid id that t_solution_relation stores; Popularity and PublishDate are
 * required value types.
 */
namespace LSADataAccess
{
    using System;
    
    public class t_solutions
    {
        public System.Guid SolutionID { get; set; }
        public string SolutionName { get; set; }
        public int Popularity { get; set; }
        public System.DateTime PublishDate { get; set; }
        public string SolutionUrl { get; set; }
        public int Version { get; set; }
    }
}
