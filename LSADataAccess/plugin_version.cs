/*
 * Plugin version record holding file path, size, checksum text, the force flag and release data.
 */
namespace LSADataAccess
{
    #region using
    using System;
    #endregion

    public class plugin_version
    {
        public int ID { get; set; }
        /// <summary>
        /// Nullable, unlike the int CategoryID on plugin_category, so a version object can carry no
        /// category id.
        /// </summary>
        public Nullable<int> CategoryID { get; set; }
        public string Version { get; set; }
        public string FilePath { get; set; }
        public Nullable<long> FileSize { get; set; }
        /// <summary>
        /// Nullable here but a plain bool on version, so a selector must handle null, e.g. v =&gt;
        /// v.IsForce == true.
        /// </summary>
        public Nullable<bool> IsForce { get; set; }
        public string MD5 { get; set; }
        public Nullable<System.DateTime> ReleaseDate { get; set; }
        public string ReleaseNotes { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<int> CreateUser { get; set; }
        public virtual plugin_category plugin_category { get; set; }
    }
}
