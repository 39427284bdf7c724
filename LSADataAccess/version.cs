/*
 * Release record with version number, file path, size, checksum text and release notes.
 */
namespace LSADataAccess
{
    #region using
    using System;
    #endregion

    public class version
    {
        public int ID { get; set; }
        public string VersionNumber { get; set; }
        public string FilePath { get; set; }
        public Nullable<long> FileSize { get; set; }
        public string MD5 { get; set; }
        /// <summary>
        /// A plain bool, so an unset entity is inserted as false, and selectors can test it
        /// directly.
        /// </summary>
        public bool IsForce { get; set; }
        public Nullable<System.DateTime> ReleaseDate { get; set; }
        public string ReleaseNotes { get; set; }
        public Nullable<int> CreateUser { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
    }
}
