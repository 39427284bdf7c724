namespace SoltaVo.Windows.Framework.Download.DownloadUnity
{
    /// <summary>
    /// One controller serves the tool download (MainWindow reads the lower-case names), the plug-in
    /// download (PlugInPanel reads the Pascal-case names) and the icon download (PluginIconDownload
    /// reads Finished). Names for one state are aliases of one value; GeneralDownloadController
    /// raises Waiting, Downloading, Completed and the failure states below.
    /// </summary>
    public enum DownloadStatus
    {
        /// <summary>Not started; never raised.</summary>
        none = 0,
        /// <summary>Raised first: the download left the queue and is connecting.</summary>
        Waiting = 1,
        connecting = Waiting,
        /// <summary>Raised once when data starts to arrive; progress fields then update silently.</summary>
        Downloading = 2,
        downloading = Downloading,
        /// <summary>The file is saved under its name (and its MD5 matched when one was given).</summary>
        Completed = 3,
        downloaded = Completed,
        Finished = Completed,
        /// <summary>No connection could be made or it was dropped.</summary>
        NetworkError = 4,
        connect_failed = NetworkError,
        /// <summary>The server answered with an error status other than 404.</summary>
        ServerError = 5,
        response_error = ServerError,
        /// <summary>The server has no file at downloadUrl (404).</summary>
        FileNotFound = 6,
        match_failed = FileNotFound,
        /// <summary>The server did not answer or send data in time.</summary>
        Timeout = 7,
        stream_error = Timeout,
        /// <summary>The download info is unusable, or fewer bytes came than the server announced.</summary>
        Failed = 8,
        data_error = Failed,
        /// <summary>Any other error, such as the file not being writable.</summary>
        UnknownError = 9,
        sys_error = UnknownError,
        /// <summary>The received file's MD5 differs from downloadMD5; the file is removed.</summary>
        MD5CheckFailed = 10,
        md5check_failed = MD5CheckFailed,
        /// <summary>The disk holding saveLocalPath has less free space than the file needs.</summary>
        NoEnoughSpace = 11,
        no_enought_disk_space = NoEnoughSpace,
        /// <summary>Read by MainWindow next to no_enought_disk_space, so it keeps its own value; never raised.</summary>
        not_enough_space = 12,
        /// <summary>Never raised: the controller has no pause or cancel.</summary>
        Paused = 13,
        Canceled = 14
    }
}
