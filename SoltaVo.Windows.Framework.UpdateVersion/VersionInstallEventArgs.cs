/*
 * Event data for install and uninstall progress: each class carries only the status value given at
 * construction, which cannot be changed afterwards.
 */
using System;

namespace SoltaVo.Windows.Framework.UpdateVersion
{
    public class VersionInstallEventArgs : EventArgs
    {
        public VersionInstallEventArgs(ServiceInstallStatus status)
        {
            Status = status;
        }

        public ServiceInstallStatus Status { get; private set; }
    }

    public class VersionUnInstallEventArgs : EventArgs
    {
        public VersionUnInstallEventArgs(ServiceUnInstallStatus status)
        {
            Status = status;
        }

        public ServiceUnInstallStatus Status { get; private set; }
    }
}
