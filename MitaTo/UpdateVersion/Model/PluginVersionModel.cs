using SoltaVo.Windows.Framework.Download.DownloadUnity;

namespace MitaTo.UpdateVersion.Model
{
    /// <summary>
    /// One plug-in version record with its download state. The members are properties because
    /// PluginCheckVersion copies records property by property.
    /// </summary>
    public class PluginVersionModel : AbstractDownloadInfo
    {
        public string PluginID { get; set; }
        public string VersionName { get; set; }
        public string Version { get; set; }
        public bool ForceType { get; set; }
        public string PluginAssemblyName { get; set; }
        public string PluginIconPath { get; set; }
        public string Description { get; set; }
        public int Bits { get; set; }
        public bool Install { get; set; }
        public bool haveNewVersion { get; set; }
    }
}
