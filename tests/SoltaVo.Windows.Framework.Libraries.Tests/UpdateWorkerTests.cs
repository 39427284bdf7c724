/*
 * Drives VersionUpdateWorker through check, download, install and uninstall, using fake check and
 * install services and a real PluginDownload that fetches from a local HTTP server. The fakes
 * raise their events from inside each call, and the test records what the worker re-raises on its
 * own events. The check must run off the caller's thread with its status translated, download
 * statuses must arrive in order, install statuses are mapped to other values, and uninstall
 * statuses pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using SoltaVo.Windows.Framework.Download;
using SoltaVo.Windows.Framework.Download.DownloadUnity;
using SoltaVo.Windows.Framework.UpdateVersion;
using SoltaVo.Windows.Framework.UpdateVersion.PluginVersion;
using Xunit;

namespace SoltaVo.Windows.Framework.Libraries.Tests
{
    public class UpdateWorkerTests
    {
        /// <summary>
        /// Records the thread it runs on, so the test can prove the worker calls Check off the
        /// caller's thread, then reports a new version with a payload to be passed along.
        /// </summary>
        private class FakeCheck : IVersionCheck
        {
            public event EventHandler<CheckVersionEventArgs> OnCheckVersionStatusChanged;
            public int CheckThread;

            public void Check()
            {
                CheckThread = Thread.CurrentThread.ManagedThreadId;
                OnCheckVersionStatusChanged(this, new CheckVersionEventArgs(CheckVersionStatus.ExistsNewVersion, "list"));
            }
        }

        /// <summary>
        /// One object serves as both installer and uninstaller; Cancel is empty and is not called
        /// by this test.
        /// </summary>
        private class FakeInstall : IVersionInstall, IVersionUnInstall
        {
            public event EventHandler<VersionInstallEventArgs> OnInstallStatusChanged;
            public event EventHandler<VersionUnInstallEventArgs> OnUnInstallStatusChanged;

            public void InstallVersion(object data)
            {
                OnInstallStatusChanged(this, new VersionInstallEventArgs(ServiceInstallStatus.Started));
                OnInstallStatusChanged(this, new VersionInstallEventArgs(ServiceInstallStatus.Finished));
            }

            public void UnInstallVersion(object data)
            {
                OnUnInstallStatusChanged(this, new VersionUnInstallEventArgs(ServiceUnInstallStatus.IsRunning));
            }

            public void Cancel()
            {
            }
        }

        [Fact]
        public void Worker_ForwardsCheckDownloadInstallAndUnInstallEvents()
        {
            var check = new FakeCheck();
            var install = new FakeInstall();
            var worker = new VersionUpdateWorker(check, new PluginDownload(), install, install);
            // The waits below on these events have timeouts, so a lost event fails the test
            // instead of hanging it.
            var checkDone = new ManualResetEvent(false);
            var downloadDone = new ManualResetEvent(false);
            CheckVersionEventArgs checkArgs = null;
            object checkSender = null;
            var downloads = new List<DownloadStatus>();
            var installs = new List<ServiceInstallStatus>();
            var unInstalls = new List<ServiceUnInstallStatus>();
            worker.OnCheckVersionStatusChanged += (s, e) => { checkSender = s; checkArgs = e; checkDone.Set(); };
            worker.OnDownloadStatusChanged += (s, e) =>
            {
                // Data is the download info object itself, so its status is read as it stands when
                // each event fires.
                var status = ((AbstractDownloadInfo)e.Data).downloadStatus;
                downloads.Add(status);
                if (status != DownloadStatus.Waiting && status != DownloadStatus.Downloading) downloadDone.Set();
            };
            worker.OnInstallStatusChanged += (s, e) => installs.Add(e.Status);
            worker.OnUnInstallStatusChanged += (s, e) => unInstalls.Add(e.Status);

            worker.CheckVersion();
            Assert.True(checkDone.WaitOne(TimeSpan.FromSeconds(10)));
            // The check runs off the caller's thread, and PlugInPanel's case for a new version gets it.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, check.CheckThread);
            // The sender is the fake check itself, so the worker re-raises the check's event
            // without putting itself in as sender.
            Assert.Same(check, checkSender);
            // The fake raised ExistsNewVersion; the worker forwards it as SuccessUpdateAvail and
            // leaves the data unchanged.
            Assert.Equal(CheckVersionStatus.SuccessUpdateAvail, checkArgs.Status);
            Assert.Equal("list", checkArgs.Data);

            // A GUID-named temp folder keeps runs apart; it is removed once the downloaded file
            // has been compared.
            string folder = Path.Combine(Path.GetTempPath(), "worker-tests-" + Guid.NewGuid().ToString("N"));
            using (var server = new LocalHttpServer())
            {
                byte[] body = Encoding.UTF8.GetBytes("new version");
                server.Add("/tool.exe", body);
                // The MD5 of the served bytes goes with the info, along with the folder and file
                // name the file is expected to be saved under.
                var info = new TestDownloadInfo { downloadUrl = server.BaseUrl + "tool.exe", saveLocalPath = folder, downloadFileName = "tool.exe", downloadMD5 = DownloadTests.Md5(body) };
                worker.DownloadVersion(info);
                Assert.True(downloadDone.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Equal(new[] { DownloadStatus.connecting, DownloadStatus.downloading, DownloadStatus.downloaded }, downloads.ToArray());
                Assert.Equal(body, File.ReadAllBytes(Path.Combine(folder, "tool.exe")));
            }
            Directory.Delete(folder, true);

            // These results are asserted right after the calls return, so both events must be
            // raised before the calls return.
            worker.InstallVersion("package");
            worker.UnInstallVersion("package");
            // PluginInstall's Started / Finished are PlugInPanel's InProgress / Success.
            Assert.Equal(new[] { ServiceInstallStatus.InProgress, ServiceInstallStatus.Success }, installs.ToArray());
            Assert.Equal(new[] { ServiceUnInstallStatus.IsRunning }, unInstalls.ToArray());
        }
    }
}
