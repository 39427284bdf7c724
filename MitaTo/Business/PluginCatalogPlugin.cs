/*
 * Holds the stored fields of one plug-in. PluginCatalogDataBase copies them to and from
 * PluginVersionModel field by field.
 */
namespace MitaTo.Business
{
    /// <summary>
    /// One stored plug-in record of the local catalog, written as a "Plugin" element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PluginCatalogPlugin
    {
        /// <summary>
        /// With no attributes on the properties, XmlSerializer writes each one as a child element
        /// named after it. A renamed property would read existing files as its default value.
        /// </summary>
        public string PluginID { get; set; }
        public string VersionName { get; set; }
        public string Version { get; set; }
        public string DownloadUrl { get; set; }
        public string MD5 { get; set; }
        public long Size { get; set; }
        public string FileName { get; set; }
        public bool ForceType { get; set; }
        public string PluginAssemblyName { get; set; }
        public string PluginIconPath { get; set; }
        public string Description { get; set; }
        public int Bits { get; set; }
        public bool Install { get; set; }
        public bool HaveNewVersion { get; set; }
    }
}
