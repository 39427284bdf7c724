/*
 * Gives callers one object that drives every update step. Each public method passes its call to
 * the matching part, and the constructor subscribes to each part's event so that the part's raises
 * are re-raised on this worker's own event. Events reach subscribers on whatever thread the part
 * raises them on, since nothing here moves them to another thread.
 */
using System;
using System.Threading.Tasks;
using SoltaVo.Windows.Framework.Download;

namespace SoltaVo.Windows.Framework.UpdateVersion
{
    /// <summary>
    /// Holds one checker, downloader, installer and uninstaller and hands on their events with
    /// the original sender. A part given as null makes its call do nothing.
    /// </summary>
    public class VersionUpdateWorker
    {
        public event EventHandler<CheckVersionEventArgs> OnCheckVersionStatusChanged;
        public event EventHandler<DownloadStatusChangedArgs> OnDownloadStatusChanged;
        public event EventHandler<VersionInstallEventArgs> OnInstallStatusChanged;
        public event EventHandler<VersionUnInstallEventArgs> OnUnInstallStatusChanged;

        public VersionUpdateWorker(IVersionCheck versionCheck, IVersionDownload versionDownload, IVersionInstall versionInstall, IVersionUnInstall versionUnInstall)
        {
            VersionCheck = versionCheck;
            VersionDownload = versionDownload;
            VersionInstall = versionInstall;
            VersionUnInstall = versionUnInstall;
            if (versionCheck != null)
            {
                // The lambda reads the event field each time it fires, so handlers added to this
                // worker after construction still receive the part's events; sender stays the
                // part, not this worker.
                versionCheck.OnCheckVersionStatusChanged += (sender, e) => Forward(OnCheckVersionStatusChanged, sender, e);
            }
            if (versionDownload != null)
            {
                versionDownload.OnDownloadStatusChanged += (sender, e) => Forward(OnDownloadStatusChanged, sender, e);
            }
            if (versionInstall != null)
            {
                versionInstall.OnInstallStatusChanged += (sender, e) => Forward(OnInstallStatusChanged, sender, e);
            }
            if (versionUnInstall != null)
            {
                versionUnInstall.OnUnInstallStatusChanged += (sender, e) => Forward(OnUnInstallStatusChanged, sender, e);
            }
        }

        public IVersionCheck VersionCheck { get; private set; }
        public IVersionDownload VersionDownload { get; private set; }
        public IVersionInstall VersionInstall { get; private set; }
        public IVersionUnInstall VersionUnInstall { get; private set; }

        /// <summary>
        /// Starts the check on a pool thread and returns at once, so callers on the UI thread can
        /// show a wait dialog that the status handler closes.
        /// </summary>
        public void CheckVersion()
        {
            if (VersionCheck != null)
            {
                // Check runs on a thread-pool thread, so its status events are raised off the
                // caller's thread.
                Task.Factory.StartNew(VersionCheck.Check);
            }
        }

        public void DownloadVersion(object data)
        {
            if (VersionDownload != null)
            {
                // Called on the caller's thread; with PluginDownload it returns once the info is
                // queued.
                VersionDownload.DownloadVersion(data);
            }
        }

        public void InstallVersion(object data)
        {
            if (VersionInstall != null)
            {
                // Runs on the caller's thread; whether it blocks depends on the installer given.
                VersionInstall.InstallVersion(data);
            }
        }

        public void UnInstallVersion(object data)
        {
            if (VersionUnInstall != null)
            {
                VersionUnInstall.UnInstallVersion(data);
            }
        }

        /// <summary>
        /// Skips the call when this worker's event has no subscribers, so the part's event is
        /// dropped instead of causing a null call.
        /// </summary>
        private static void Forward<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
