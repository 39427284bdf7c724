/*
 * Describes one device series for data contract serialization: its type, names, brand, image, URL,
 * an integer popularity and a Guid identity.
 */
using System;
using System.Runtime.Serialization;

namespace LSAModel
{
    /// <summary>
    /// series model
    /// </summary>
    [DataContract]
    public class SeriesModel
    {
        #region properties
        /// <summary>
        /// Without an explicit Order on DataMember, DataContractSerializer writes members
        /// alphabetically rather than in declaration order, and renaming a property renames its
        /// serialized element.
        /// </summary>
        [DataMember]
        public string SeriesType
        {
            set;
            get;
        }
        
        [DataMember]
        public string SeriesName
        {
            set;
            get;
        }

        [DataMember]
        public string SubSeriesName
        {
            set;
            get;
        }
        
        [DataMember]
        public int Popularity
        {
            set;
            get;
        }

        [DataMember]
        public string Brand
        {
            set;
            get;
        }
        
        [DataMember]
        public string Image
        {
            set;
            get;
        }

        [DataMember]
        public string SeriesUrl
        {
            set;
            get;
        }

        /// <summary>
        /// A Guid, so an absent value deserializes as Guid.Empty rather than null.
        /// </summary>
        [DataMember]
        public Guid SeriesID
        {
            set;
            get;
        }
        #endregion properties
    }
}
