/*
 * Downloads files over HTTP one at a time. Start puts an info in a queue under a lock and starts
 * one background worker thread when none is running. RunQueue drains that queue, calling Download
 * for each item and reporting its final status. Download streams the response into a temporary
 * file through Copy, then checks the length and the MD5 before moving the file into place, and
 * maps exceptions to DownloadStatus values through ToStatus. The info object is shared state: its
 * status, sizes and speed are written on the worker thread, and every status change goes through
 * FireStatus, so DownloadStatusChanged handlers run on that thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using SoltaVo.Windows.Framework.Download.DownloadUnity;

namespace SoltaVo.Windows.Framework.Download.DownloadControllerImpl
{
    /// <summary>
    /// Downloads queued files one after another on its own worker thread. Each status change is
    /// written to the info's downloadStatus and reported through DownloadStatusChanged, on the
    /// worker thread.
    /// </summary>
    public class GeneralDownloadController
    {
        /// <summary>
        /// 64 KiB per read; a Read may return fewer bytes, and only the count returned is written.
        /// </summary>
        private const int BufferSize = 64 * 1024;
        /// <summary>
        /// 30 s, applied both to getting the response and to each read or write on the response
        /// stream.
        /// </summary>
        private const int TimeoutMilliseconds = 30000;

        /// <summary>
        /// Shared between Start on caller threads and RunQueue on the worker; every access is under
        /// lock(queue).
        /// </summary>
        private readonly Queue<AbstractDownloadInfo> queue = new Queue<AbstractDownloadInfo>();
        /// <summary>
        /// True from the moment Start decides to create a worker until RunQueue finds the queue
        /// empty; it is changed only under the queue lock, so at most one worker takes items.
        /// </summary>
        private bool workerRunning = false;

        /// <summary>
        /// Called with the info after every status change.
        /// </summary>
        public Action<AbstractDownloadInfo> DownloadStatusChanged { get; set; }

        /// <summary>
        /// Queues the download and returns at once; the worker thread starts when none runs.
        /// </summary>
        public void Start(AbstractDownloadInfo downloadInfo)
        {
            if (downloadInfo == null)
            {
                throw new ArgumentNullException("downloadInfo");
            }
            lock (queue)
            {
                queue.Enqueue(downloadInfo);
                if (workerRunning)
                {
                    return;
                }
                workerRunning = true;
            }
            // Started outside the lock; the flag was already set inside it, so a concurrent Start
            // only enqueues. Being a background thread, it does not keep the process alive.
            new Thread(RunQueue) { IsBackground = true, Name = "GeneralDownloadController" }.Start();
        }

        private void RunQueue()
        {
            while (true)
            {
                AbstractDownloadInfo info;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        // Cleared in the same lock that saw the empty queue, so an item enqueued
                        // right after this finds the flag false and Start creates a new thread for
                        // it.
                        workerRunning = false;
                        return;
                    }
                    info = queue.Dequeue();
                }
                // Download runs to its end before the next item is taken, so items finish in queue
                // order; the returned status is then raised as the final one.
                FireStatus(info, Download(info));
            }
        }

        /// <summary>
        /// Runs one download and gives its final status. The file is written under a temporary
        /// name and takes its real name only once it is complete and its MD5 matched, so a failed
        /// download never replaces or leaves a file under downloadFileName.
        /// </summary>
        private DownloadStatus Download(AbstractDownloadInfo info)
        {
            // Progress is reset because an info object may be queued again; FormatSpeed(0, 0)
            // yields "0.0KB/s".
            info.downloadedSize = 0;
            info.downloadSpeed = FormatSpeed(0, 0);
            // Raised before the field checks, so even an unusable info reports Waiting and then
            // Failed.
            FireStatus(info, DownloadStatus.Waiting);
            if (string.IsNullOrEmpty(info.downloadUrl) || string.IsNullOrEmpty(info.saveLocalPath) || string.IsNullOrEmpty(info.downloadFileName))
            {
                return DownloadStatus.Failed;
            }
            string filePath;
            string tempPath;
            // Kept apart from the main try so both paths are assigned before the catch blocks
            // below use tempPath; Path.Combine throws ArgumentException for characters not allowed
            // in a path.
            try
            {
                filePath = Path.Combine(info.saveLocalPath, info.downloadFileName);
                tempPath = filePath + ".download";
            }
            catch (ArgumentException)
            {
                return DownloadStatus.Failed;
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(info.downloadUrl);
                request.Timeout = TimeoutMilliseconds;
                request.ReadWriteTimeout = TimeoutMilliseconds;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    long contentLength = response.ContentLength;
                    // ContentLength is -1 when the server sends no length; downloadFileSize then
                    // keeps whatever the caller set, and the length check after the copy is
                    // skipped.
                    if (contentLength >= 0)
                    {
                        info.downloadFileSize = contentLength;
                    }
                    Directory.CreateDirectory(info.saveLocalPath);
                    // With no length from the server and none set by the caller, the size is 0 and
                    // this check passes.
                    if (!HasFreeSpace(info.saveLocalPath, info.downloadFileSize))
                    {
                        return DownloadStatus.NoEnoughSpace;
                    }
                    using (Stream input = response.GetResponseStream())
                    using (FileStream output = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                    {
                        Copy(info, input, output);
                    }
                    // A body that ends early raises no exception. For example, 1000 bytes
                    // announced and 900 read gives Failed.
                    if (contentLength >= 0 && info.downloadedSize != contentLength)
                    {
                        File.Delete(tempPath);
                        return DownloadStatus.Failed;
                    }
                }
                // Runs after the output stream is disposed, so the file can be opened for reading;
                // ComputeMD5 gives upper-case hex, so the comparison ignores case.
                if (!string.IsNullOrEmpty(info.downloadMD5) && !string.Equals(ComputeMD5(tempPath), info.downloadMD5.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(tempPath);
                    return DownloadStatus.MD5CheckFailed;
                }
                // File.Move throws when the target exists, so an older file of the same name is
                // removed first.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                File.Move(tempPath, filePath);
                return DownloadStatus.Completed;
            }
            catch (WebException ex)
            {
                // Cleanup errors are swallowed so the status reported is the one that ended the
                // download.
                DeleteQuietly(tempPath);
                return ToStatus(ex);
            }
            catch (IOException)
            {
                // A read that breaks off mid-stream surfaces as an IOException.
                DeleteQuietly(tempPath);
                return DownloadStatus.Timeout;
            }
            catch (Exception)
            {
                DeleteQuietly(tempPath);
                return DownloadStatus.UnknownError;
            }
        }

        /// <summary>
        /// Copies the response into the file, raising Downloading once at the first block and
        /// keeping downloadedSize and downloadSpeed current.
        /// </summary>
        private void Copy(AbstractDownloadInfo info, Stream input, Stream output)
        {
            byte[] buffer = new byte[BufferSize];
            Stopwatch watch = Stopwatch.StartNew();
            // Raised before the first Read, so it is seen once even when the body is empty.
            FireStatus(info, DownloadStatus.Downloading);
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
                info.downloadedSize += read;
                // The speed is the average since the copy began, not over the last block.
                info.downloadSpeed = FormatSpeed(info.downloadedSize, watch.Elapsed.TotalSeconds);
            }
        }

        private static DownloadStatus ToStatus(WebException ex)
        {
            // For example, a 404 gives FileNotFound, a 500 gives ServerError and a refused
            // connection gives NetworkError.
            switch (ex.Status)
            {
                case WebExceptionStatus.Timeout:
                    return DownloadStatus.Timeout;
                case WebExceptionStatus.ProtocolError:
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return DownloadStatus.FileNotFound;
                    }
                    return DownloadStatus.ServerError;
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return DownloadStatus.NetworkError;
                default:
                    return DownloadStatus.UnknownError;
            }
        }

        /// <summary>
        /// False only when the drive holding the folder is known to have fewer free bytes than
        /// needed; a size of 0 (unknown) always passes.
        /// </summary>
        private static bool HasFreeSpace(string folder, long neededBytes)
        {
            if (neededBytes <= 0)
            {
                return true;
            }
            // GetFullPath resolves a relative folder against the current directory, so GetPathRoot
            // can give its drive, such as C:\.
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
            return drive.AvailableFreeSpace >= neededBytes;
        }

        private static string ComputeMD5(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                // BitConverter writes the bytes as dash-separated upper-case pairs; removing the
                // dashes leaves 32 hex characters.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Average bytes per second so far, e.g. 1536 bytes in 1 s gives "1.5KB/s".
        /// </summary>
        private static string FormatSpeed(long bytes, double seconds)
        {
            // Zero seconds gives a speed of 0 instead of a division by zero. Example: 3145728
            // bytes in 2 s is 1572864 B/s, which is at least 1 MiB/s, so the result is "1.5MB/s".
            double perSecond = seconds > 0 ? bytes / seconds : 0;
            if (perSecond >= 1024 * 1024)
            {
                return (perSecond / (1024 * 1024)).ToString("0.0") + "MB/s";
            }
            // Below 1 MiB/s the speed is shown in KB; for example, 512 B/s becomes "0.5KB/s".
            return (perSecond / 1024).ToString("0.0") + "KB/s";
        }

        private static void DeleteQuietly(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }
        }

        private void FireStatus(AbstractDownloadInfo info, DownloadStatus status)
        {
            info.downloadStatus = status;
            // Read once into a local so that a handler set to null by another thread between the
            // check and the call does not cause a NullReferenceException.
            Action<AbstractDownloadInfo> callback = DownloadStatusChanged;
            if (callback != null)
            {
                callback(info);
            }
        }
    }
}
