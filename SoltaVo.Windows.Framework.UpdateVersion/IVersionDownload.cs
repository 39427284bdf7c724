using System;
using SoltaVo.Windows.Framework.Download;

namespace SoltaVo.Windows.Framework.UpdateVersion
{
    /// <summary>
    /// Downloads a new version; e.Data of each event is the download info passed in.
    /// </summary>
    public interface IVersionDownload
    {
        event EventHandler<DownloadStatusChangedArgs> OnDownloadStatusChanged;

        void DownloadVersion(object data);
    }
}
