/*
 * Operator entity that holds a set of rom objects.
 */
namespace LSADataAccess
{
    #region using
    using System;
    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// The @ prefix lets the C# keyword operator serve as the class name; rom uses the same escape
    /// for its navigation property.
    /// </summary>
    public class @operator
    {
        public @operator()
        {
            // The collection starts as an empty set, so roms can be added without a null check.
            this.roms = new HashSet<rom>();
        }
        public string OperatorName { get; set; }
        public string Remark { get; set; }
        public Nullable<int> CreateUser { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<int> UpdateUser { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public virtual ICollection<rom> roms { get; set; }
    }
}
