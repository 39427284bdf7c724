/*
 * Holds one device model record for data contract serialization: ModelName, HwCode, Remark, an
 * integer EnterType and MbnName, each written under its own property name.
 */
using System.Runtime.Serialization;

namespace LSAModel
{
    //机型数据
    [DataContract]
    public class DeviceModel
    {
        [DataMember]
        public string ModelName { get; set; }
        [DataMember]
        public string HwCode { get; set; }
        [DataMember]
        public string Remark { get; set; }
        [DataMember]
        public int EnterType { get; set; }
        [DataMember]
        public string MbnName { get; set; }
    }
}
