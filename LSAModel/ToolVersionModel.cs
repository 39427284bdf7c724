/*
 * Describes one release of the tool for data contract serialization: its version number, file
 * path, byte size and MD5, an IsForce flag, and an optional release date with release notes.
 */
using System;
using System.Runtime.Serialization;

namespace LSAModel
{
    [DataContract]
    public class ToolVersionModel
    {
        [DataMember]
        public string VersionNumber { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public long FileSize { get; set; }

        [DataMember]
        public string MD5 { get; set; }

        [DataMember]
        public bool IsForce { get; set; }

        [DataMember]
        public DateTime? ReleaseDate { get; set; }

        [DataMember]
        public string ReleaseNotes { get; set; }
    }
}
