using SoltaVo.Windows.Framework.Download.DownloadUnity;

namespace MitaTo.UpdateVersion.Model
{
    /// <summary>
    /// The newest tool version and its download state.
    /// </summary>
    public class VersionModel : AbstractDownloadInfo
    {
        public string Version { get; set; }
        /// <summary>
        /// A forced version must be installed; an optional one only marks the menu.
        /// </summary>
        public bool ForceType { get; set; }
        public string ReleaseNotes { get; set; }
    }
}
