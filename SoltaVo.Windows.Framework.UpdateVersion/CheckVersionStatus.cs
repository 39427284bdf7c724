namespace SoltaVo.Windows.Framework.UpdateVersion
{
    /// <summary>
    /// Names for one outcome are aliases of one value. PluginCheckVersion raises the
    /// ...Exception / Checking / ExistsNewVersion / IsLatestVersion names and PlugInPanel reads
    /// Success..., UnknownError, ErrorNoNewWork, WebServerException; the tool checker raises and
    /// MainWindow reads the lower-case names.
    /// </summary>
    public enum CheckVersionStatus
    {
        none = 0,
        /// <summary>Check started; Data is the record list as read (List of version models).</summary>
        Checking = 1,
        UnknownError = Checking,
        /// <summary>Up to date; Data is the plug-in list (plug-in) or nothing (tool).</summary>
        IsLatestVersion = 2,
        Success = IsLatestVersion,
        no_new_version = IsLatestVersion,
        /// <summary>A newer version exists; Data is the plug-in list (plug-in) or the version model (tool).</summary>
        ExistsNewVersion = 3,
        SuccessUpdateAvail = ExistsNewVersion,
        new_version = ExistsNewVersion,
        /// <summary>The check failed for another reason; the plug-in list in Data is kept as it was.</summary>
        LogException = 4,
        SuccessNoParaChanged = LogException,
        /// <summary>The network cannot be reached.</summary>
        NetworkException = 5,
        ErrorNoNewWork = NetworkException,
        net_error = NetworkException,
        /// <summary>The version service failed to answer.</summary>
        WCFException = 6,
        WebServerException = WCFException,
        /// <summary>Records lacking required fields; Data holds them. They are left out.</summary>
        DataErrorException = 7,
        data_error = DataErrorException,
        /// <summary>Records sharing one id; Data holds them. They are left out.</summary>
        PluginDataDuplicateException = 8,
        /// <summary>The tool check failed.</summary>
        failed = 9,
        Failed = failed,
        /// <summary>Read by PlugInPanel; never raised.</summary>
        NoNewVersionFound = 10
    }
}
