/*
 * User account entity with login, contact and status text plus creation and update audit fields.
 */
namespace LSADataAccess
{
    #region using
    using System;
    #endregion

    public class user
    {
        /// <summary>
        /// IsExists(entity) reads key values by reflection, using the model's key member names, so
        /// these property names must match the model.
        /// </summary>
        public int ID { get; set; }
        public string LoginName { get; set; }
        public string PassWord { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string OfficePhone { get; set; }
        public string Fax { get; set; }
        public string Status { get; set; }
        public string Remark { get; set; }
        public Nullable<int> CreateUser { get; set; }
        /// <summary>
        /// Required, so it is DateTime.MinValue when unset, while UpdateDate stays null until
        /// assigned.
        /// </summary>
        public System.DateTime CreateDate { get; set; }
        public Nullable<int> UpdateUser { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
    }
}
