/*
 * ROM file record linked to a device and an operator through navigation properties; it also stores
 * OperatorName, ModelName and HwCode as plain strings.
 */
namespace LSADataAccess
{
    #region using
    using System;
    #endregion

    public class rom
    {
        public int ID { get; set; }
        public string OperatorName { get; set; }
        public string ModelName { get; set; }
        public string HwCode { get; set; }
        public string Version { get; set; }
        public string DownLoadUrl { get; set; }
        public string MD5 { get; set; }
        public Nullable<long> FileSize { get; set; }
        public string Remark { get; set; }
        public Nullable<int> CreateUser { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<int> UpdateUser { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        /// <summary>
        /// Pass an include path such as "device" to Select or SelectSingle to load the device in
        /// the same query as the rom.
        /// </summary>
        public virtual device device { get; set; }
        public virtual @operator @operator { get; set; }
    }
}
