/*
 * Plugin category entity whose plugin_version collection holds its versions; each version also
 * carries a plugin_category reference and a nullable CategoryID.
 */
namespace LSADataAccess
{
    #region using
    using System;
    using System.Collections.Generic;
    #endregion

    public class plugin_category
    {
        public plugin_category()
        {
            // The collection starts as an empty set, so versions can be added to a new category
            // without a null check.
            this.plugin_version = new HashSet<plugin_version>();
        }
        public int CategoryID { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
        /// <summary>
        /// A Guid that is not nullable; assign it before Insert.
        /// </summary>
        public Guid PluginKey { get; set; }
        public string AssemblyPath { get; set; }
        public string Remark { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<int> CreateUser { get; set; }
        public virtual ICollection<plugin_version> plugin_version { get; set; }
    }
}
