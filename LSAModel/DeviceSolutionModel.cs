/*
 * Bundles a series' ID and names with two lists, its solution types and its solutions, into one
 * data contract object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LSAModel
{
    [DataContract]
    public class DeviceSolutionModel
    {
        /// <summary>
        /// SeriesID is a string here, while SeriesModel and SolutionModel carry it as a Guid, so
        /// matching them needs a conversion.
        /// </summary>
        [DataMember]
        public string SeriesID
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
        public List<SolutionTypeModel> SolutionTypeCollection
        {
            set;
            get;
        }

        [DataMember]
        public List<SolutionModel> SolutionCollection
        {
            set;
            get;
        }
    }
}
