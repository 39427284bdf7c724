/*
 * Adapts GeneralDownloadController to IVersionDownload. DownloadVersion queues the info on the
 * controller, and each status change comes back through FireDownloadStatusChanged wrapped in
 * DownloadStatusChangedArgs.
 */
using System;
using SoltaVo.Windows.Framework.Download;
using SoltaVo.Windows.Framework.Download.DownloadControllerImpl;
using SoltaVo.Windows.Framework.Download.DownloadUnity;

namespace SoltaVo.Windows.Framework.UpdateVersion.PluginVersion
{
    /// <summary>
    /// Downloads a version package through GeneralDownloadController; data must be an
    /// AbstractDownloadInfo (a plug-in or tool version model), anything else is ignored.
    /// </summary>
    public class PluginDownload : IVersionDownload
    {
        /// <summary>
        /// Each instance owns its own controller, so it has its own queue and worker thread.
        /// </summary>
        private readonly GeneralDownloadController controller = new GeneralDownloadController();

        public event EventHandler<DownloadStatusChangedArgs> OnDownloadStatusChanged;

        public PluginDownload()
        {
            // Set in the constructor, before any download can be queued; events therefore arrive
            // on the controller's worker thread.
            controller.DownloadStatusChanged = FireDownloadStatusChanged;
        }

        public void DownloadVersion(object data)
        {
            AbstractDownloadInfo downloadInfo = data as AbstractDownloadInfo;
            if (downloadInfo != null)
            {
                controller.Start(downloadInfo);
            }
        }

        private void FireDownloadStatusChanged(AbstractDownloadInfo downloadInfo)
        {
            if (OnDownloadStatusChanged != null)
            {
                OnDownloadStatusChanged(this, new DownloadStatusChangedArgs(downloadInfo));
            }
        }
    }
}
