namespace SoltaVo.Windows.Framework.UpdateVersion
{
    /// <summary>
    /// PluginInstall raises Started / Finished / Error; PlugInPanel reads the aliases
    /// InProgress / Success / Failed.
    /// </summary>
    public enum ServiceInstallStatus
    {
        Started = 0,
        InProgress = Started,
        Finished = 1,
        Success = Finished,
        Error = 2,
        Failed = Error,
        /// <summary>Not enough disk space to unpack.</summary>
        FailedSizeNotEnough = 3,
        /// <summary>Not enough disk space to copy the unpacked files.</summary>
        FailedSizeNotEnoughCopy = 4
    }

    /// <summary>
    /// PluginUnInstall raises IsRunning once the plug-in folder is gone, Failed otherwise.
    /// </summary>
    public enum ServiceUnInstallStatus
    {
        IsRunning = 0,
        Failed = 1
    }
}
