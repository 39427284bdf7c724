/*
 * Dictionary entry with string name, code, key, value and status fields; the int id property is
 * spelled DictionartID, and selectors must use that name.
 */
namespace LSADataAccess
{
    #region using
    #endregion

    public class m_dictionary
    {
        public int DictionartID { get; set; }
        public string DictionaryName { get; set; }
        public string DictionaryCode { get; set; }
        public string DictionaryKey { get; set; }
        public string DictionaryValue { get; set; }
        public string Status { get; set; }
    }
}
