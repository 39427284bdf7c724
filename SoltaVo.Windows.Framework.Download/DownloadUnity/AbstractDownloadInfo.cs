namespace SoltaVo.Windows.Framework.Download.DownloadUnity
{
    /// <summary>
    /// What to download and where, filled in by GeneralDownloadController while it runs.
    /// Models that can be downloaded derive from it.
    /// </summary>
    public abstract class AbstractDownloadInfo
    {
        /// <summary>HTTP address of the file.</summary>
        public string downloadUrl { get; set; }

        /// <summary>Folder the file is saved in; created when missing.</summary>
        public string saveLocalPath { get; set; }

        /// <summary>Name of the saved file inside saveLocalPath.</summary>
        public string downloadFileName { get; set; }

        /// <summary>Expected MD5 as hex, any case; empty skips the check.</summary>
        public string downloadMD5 { get; set; }

        /// <summary>Size in bytes; replaced by the server's Content-Length when it sends one.</summary>
        public long downloadFileSize { get; set; }

        /// <summary>Bytes received so far.</summary>
        public long downloadedSize { get; set; }

        /// <summary>Average speed so far, for example "512.0KB/s".</summary>
        public string downloadSpeed { get; set; }

        public DownloadStatus downloadStatus { get; set; }
    }
}
