/*
 * Device entity that DataAccessorHelper reads and writes as its type argument; it holds a
 * collection of rom objects, and rom has a device property.
 */
namespace LSADataAccess
{
    #region using
    using System;
    using System.Collections.Generic;
    #endregion

    public class device
    {
        public device()
        {
            // The collection starts as an empty set, so roms can be added to a new device without
            // a null check.
            this.roms = new HashSet<rom>();
        }
        public string ModelName { get; set; }
        public string HwCode { get; set; }
        public Nullable<int> EnterType { get; set; }
        public string MbnName { get; set; }
        public Nullable<int> CreateUser { get; set; }
        /// <summary>
        /// Not nullable, so it is DateTime.MinValue unless set before Insert.
        /// </summary>
        public System.DateTime CreateDate { get; set; }
        public Nullable<int> UpdateUser { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public string Remark { get; set; }
        public virtual ICollection<rom> roms { get; set; }
    }
}
