using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using LSAModel;
using MitaTo.Common;
using MitaTo.UpdateVersion.Model;
using MitaTo.UpdateVersion.Proxy;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.UpdateVersion;

namespace MitaTo.UpdateVersion.Tool
{
    /// <summary>
    /// Compares the newest tool version of the LSA web service with this assembly's version and
    /// raises new_version (Data: the VersionModel to download), no_new_version, data_error,
    /// net_error or failed.
    /// </summary>
    public class ToolCheckVersion : IVersionCheck
    {
        public event EventHandler<CheckVersionEventArgs> OnCheckVersionStatusChanged;

        /// <summary>
        /// The periodic push and the menu may ask at the same time; only one check runs.
        /// </summary>
        private long checkLocker = 0;

        public void Check()
        {
            if (Interlocked.CompareExchange(ref checkLocker, 1, 0) != 0)
            {
                return;
            }
            try
            {
                ToolVersionModel latest = GetLasterToolVersion();
                Version serverVersion;
                if (latest == null)
                {
                    Fire(CheckVersionStatus.no_new_version, null);
                }
                else if (string.IsNullOrEmpty(latest.FilePath) || !Version.TryParse(latest.VersionNumber, out serverVersion))
                {
                    Fire(CheckVersionStatus.data_error, null);
                }
                else if (serverVersion > Assembly.GetExecutingAssembly().GetName().Version)
                {
                    VersionModel versionModel = new VersionModel
                    {
                        Version = latest.VersionNumber,
                        ForceType = latest.IsForce,
                        ReleaseNotes = latest.ReleaseNotes,
                        downloadUrl = CommonHelper.VersionDownloadUrlAnalysis(latest.FilePath),
                        downloadMD5 = latest.MD5,
                        downloadFileSize = latest.FileSize,
                        downloadFileName = Path.GetFileName(latest.FilePath),
                        saveLocalPath = ApplcationClass.DownloadPath
                    };
                    Fire(CheckVersionStatus.new_version, versionModel);
                }
                else
                {
                    Fire(CheckVersionStatus.no_new_version, null);
                }
            }
            catch (Exception ex)
            {
                bool networkError = ex is CommunicationException || ex is TimeoutException || ex is WebException || ex is SocketException;
                LogHelper.LogInstance.Error("MitaTo.UpdateVersion.Tool.ToolCheckVersion.Check: Check Tool Version Failed", ex);
                Fire(networkError ? CheckVersionStatus.net_error : CheckVersionStatus.failed, null);
            }
            finally
            {
                Interlocked.Exchange(ref checkLocker, 0);
            }
        }

        private static ToolVersionModel GetLasterToolVersion()
        {
            UpdateVersionProxy proxy = new UpdateVersionProxy();
            try
            {
                ToolVersionModel latest = proxy.GetLasterToolVersion();
                proxy.Close();
                return latest;
            }
            catch (Exception)
            {
                proxy.Abort();
                throw;
            }
        }

        private void Fire(CheckVersionStatus status, object data)
        {
            if (OnCheckVersionStatusChanged != null)
            {
                OnCheckVersionStatusChanged(this, new CheckVersionEventArgs(status, data));
            }
        }
    }
}
