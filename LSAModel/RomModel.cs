/*
 * Describes one ROM entry for data contract serialization, tied to an operator name, a ModelName
 * and HwCode, with its version, download URL, MD5, byte size and remark.
 */
using System;
using System.Runtime.Serialization;

namespace LSAModel
{
    [DataContract]
    public class RomModel
    {
        /// <summary>
        /// An int that defaults to 0 when the sender omits it, so 0 cannot be told apart from a
        /// missing ID.
        /// </summary>
        [DataMember]
        public int ID
        {
            get;
            set;
        }

        [DataMember]
        public string OperatorName
        {
            get;
            set;
        }

        [DataMember]
        public string ModelName
        {
            get;
            set;
        }

        [DataMember]
        public string HwCode
        {
            get;
            set;
        }

        [DataMember]
        public string Version
        {
            get;
            set;
        }

        [DataMember]
        public string DownLoadUrl
        {
            get;
            set;
        }

        [DataMember]
        public string MD5
        {
            get;
            set;
        }

        /// <summary>
        /// A long, so file sizes beyond the roughly 2 GB limit of an int still fit.
        /// </summary>
        [DataMember]
        public long FileSize
        {
            get;
            set;
        }

        [DataMember]
        public string Remark
        {
            get;
            set;
        }
    }
}
