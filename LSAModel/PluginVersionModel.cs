/*
 * Describes one plugin release for data contract serialization: its name, icon URL and PluginKey,
 * its assembly and file paths, version, byte size and MD5, an IsForce flag, and release date and
 * notes.
 */
using System;
using System.Runtime.Serialization;

namespace LSAModel
{
    [DataContract]
    public class PluginVersionModel
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string IconUrl { get; set; }

        [DataMember]
        public string PluginKey { get; set; }

        [DataMember]
        public string AssemblyPath { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public long FileSize { get; set; }

        [DataMember]
        public bool IsForce { get; set; }

        [DataMember]
        public string MD5 { get; set; }

        /// <summary>
        /// Nullable, so a record may carry no release date at all instead of DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? ReleaseDate { get; set; }

        [DataMember]
        public string ReleaseNotes { get; set; }
    }
}
