/*
 * Configuration entry with string type, group, key and value fields and an int RecordID.
 */
namespace LSADataAccess
{
    #region using
    #endregion

    public class m_config
    {
        public int RecordID { get; set; }
        public string ConfigType { get; set; }
        public string ConfigGroup { get; set; }
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
    }
}
