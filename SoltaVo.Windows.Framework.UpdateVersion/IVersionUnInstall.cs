/*
 * Removes a version given as data, reporting each ServiceUnInstallStatus through
 * OnUnInstallStatusChanged, and offers Cancel.
 */
using System;

namespace SoltaVo.Windows.Framework.UpdateVersion
{
    public interface IVersionUnInstall
    {
        event EventHandler<VersionUnInstallEventArgs> OnUnInstallStatusChanged;

        void UnInstallVersion(object data);

        void Cancel();
    }
}
