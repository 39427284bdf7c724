/*
 * Describes one solution type entry, with its ID, a ParentID and type and sub-type names, as a
 * data contract whose IDs are strings rather than the Guids SolutionModel uses.
 */
using System.Runtime.Serialization;

namespace LSAModel
{
    [DataContract]
    public class SolutionTypeModel
    {
        [DataMember]
        public string SolutionTypeID
        {
            set;
            get;
        }

        [DataMember]
        public string ParentID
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
