/*
 * Installs a version given as data, reporting each ServiceInstallStatus through
 * OnInstallStatusChanged, and offers Cancel.
 */
using System;

namespace SoltaVo.Windows.Framework.UpdateVersion
{
    public interface IVersionInstall
    {
        event EventHandler<VersionInstallEventArgs> OnInstallStatusChanged;

        void InstallVersion(object data);

        void Cancel();
    }
}
