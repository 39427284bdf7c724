using SoltaVo.Windows.Framework.HostController;

namespace MitaTo.UpdateVersion.Model
{
    /// <summary>
    /// One row of the plug-in list, built from a PluginVersionModel by PluginCheckVersion; the
    /// opened plug-in receives it as its pluginInfo (PluginID and PluginName come from the base).
    /// </summary>
    public class PluginInfo : PluginBaseInfo
    {
        public string Version { get; set; }
        public string PluginDownloadUrl { get; set; }
        public string PluginAssemblyName { get; set; }
        /// <summary>
        /// PluginsPath\PluginID\PluginAssemblyName: the assembly MainWindowControl opens.
        /// </summary>
        public string PluginFullAssemblyPath { get; set; }
        public string PluginIconPath { get; set; }
        public int Bits { get; set; }
        public string Description { get; set; }
        public bool Install { get; set; }
        public bool haveNewVersion { get; set; }
    }
}
