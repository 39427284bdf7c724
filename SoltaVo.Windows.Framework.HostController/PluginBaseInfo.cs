namespace SoltaVo.Windows.Framework.HostController
{
    /// <summary>
    /// What the host tells a plug-in about itself; the host's own plug-in record may derive from it.
    /// </summary>
    public class PluginBaseInfo
    {
        public string PluginID { get; set; }

        public string PluginName { get; set; }
    }
}
