/*
 * Describes one solution for data contract serialization, carrying its series' Guid, type and
 * names and its solution type's ID, parent and names alongside its own ID, name, popularity,
 * publish date and URL.
 */
using System;
using System.Runtime.Serialization;

namespace LSAModel
{
    [DataContract]
    public class SolutionModel
    {
        [DataMember]
        public Guid SeriesID
        {
            set;
            get;
        }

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
        public Guid SolutionID
        {
            set;
            get;
        }

        [DataMember]
        public string SolutionName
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

        /// <summary>
        /// A non-nullable DateTime, so a missing value arrives as DateTime.MinValue rather than
        /// null.
        /// </summary>
        [DataMember]
        public DateTime PublishDate
        {
            set;
            get;
        }

        [DataMember]
        public string SolutionUrl
        {
            set;
            get;
        }

        /// <summary>
        /// SolutionTypeID and ParentID are Guids here but strings in SolutionTypeModel, so linking
        /// a solution to its type entry needs Guid parsing or ToString.
        /// </summary>
        [DataMember]
        public Guid SolutionTypeID
        {
            set;
            get;
        }

        [DataMember]
        public Guid ParentID
        {
            set;
            get;
        }

        [DataMember]
        public string SolutionType
        {
            set;
            get;
        }

        [DataMember]
        public string SubSolutionType
        {
            set;
            get;
        }
    }
}
