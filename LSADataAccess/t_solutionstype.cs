/*
 * Solution type entity; ParentID is a non-nullable Guid, so every row carries one.
 */
namespace LSADataAccess
{
    using System;
    
    public class t_solutionstype
    {
        public System.Guid SolutionTypeID { get; set; }
        public System.Guid ParentID { get; set; }
        public string SolutionType { get; set; }
        public string SubSolutionType { get; set; }
        public int Version { get; set; }
    }
}
