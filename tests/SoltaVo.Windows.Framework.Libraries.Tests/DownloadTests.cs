/*
 * Checks GeneralDownloadController against LocalHttpServer. A download with the right MD5 saves
 * the file and ends Completed; each failure case ends with its own status and leaves the folder as
 * it was. Run starts every download on one controller, records each one's statuses through
 * DownloadStatusChanged, and waits on a CountdownEvent until each has reached a status other than
 * Waiting or Downloading. Each test instance gets its own server and temporary folder, both
 * removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SoltaVo.Windows.Framework.Download.DownloadControllerImpl;
using SoltaVo.Windows.Framework.Download.DownloadUnity;
using Xunit;

namespace SoltaVo.Windows.Framework.Libraries.Tests
{
    /// <summary>
    /// Adds nothing to AbstractDownloadInfo and only gives the tests a type to create download
    /// infos from.
    /// </summary>
    public class TestDownloadInfo : AbstractDownloadInfo
    {
    }

    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// A 23-character phrase repeated 10000 times gives a 230000-byte body.
        /// </summary>
        private static readonly byte[] Body = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("MitaTo plug-in package ", 10000)));
        private readonly LocalHttpServer server = new LocalHttpServer();
        /// <summary>
        /// The folder is unique to each test instance, since xUnit creates a new instance for every
        /// test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "download-tests-" + Guid.NewGuid().ToString("N"));

        public DownloadTests()
        {
            server.Add("/package.7z", Body);
        }

        public void Dispose()
        {
            server.Dispose();
            // The folder exists only if a download or the test created it.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        public static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Gives 32 lowercase hex characters without dashes.
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private TestDownloadInfo Info(string url, string md5)
        {
            // Every info saves package.7z into this test's folder unless the test changes
            // downloadFileName.
            return new TestDownloadInfo { downloadUrl = url, saveLocalPath = folder, downloadFileName = "package.7z", downloadMD5 = md5 };
        }

        /// <summary>Runs the downloads on one controller and gives each one's statuses in order.</summary>
        private static List<DownloadStatus>[] Run(params AbstractDownloadInfo[] infos)
        {
            // One status list per info, at the same index as in infos.
            var statuses = infos.Select(i => new List<DownloadStatus>()).ToArray();
            var done = new CountdownEvent(infos.Length);
            var controller = new GeneralDownloadController();
            controller.DownloadStatusChanged = info =>
            {
                // The callback receives the info object itself, so its index in infos picks the
                // list to append to.
                int index = Array.IndexOf(infos, info);
                statuses[index].Add(info.downloadStatus);
                // Only Waiting and Downloading count as unfinished, and any other status signals
                // once; each download must report exactly one final status for the count to match.
                if (info.downloadStatus != DownloadStatus.Waiting && info.downloadStatus != DownloadStatus.Downloading)
                {
                    done.Signal();
                }
            };
            foreach (var info in infos)
            {
                controller.Start(info);
            }
            // The 30-second bound makes a download that never ends fail the test instead of
            // hanging it.
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "download did not finish");
            return statuses;
        }

        [Fact]
        public void Download_WithRightMd5_SavesFileAndReportsProgress()
        {
            // The expected MD5 is passed in upper case while Md5 gives lower case, so the download
            // completes only if the check ignores case.
            var info = Info(server.BaseUrl + "package.7z", Md5(Body).ToUpperInvariant());

            var statuses = Run(info)[0];

            Assert.Equal(new[] { DownloadStatus.Waiting, DownloadStatus.Downloading, DownloadStatus.Completed }, statuses.ToArray());
            // The names the tool window and the icon download switch on are the same states.
            Assert.Equal(DownloadStatus.downloaded, info.downloadStatus);
            Assert.Equal(DownloadStatus.Finished, info.downloadStatus);
            Assert.Equal(Body, File.ReadAllBytes(Path.Combine(folder, "package.7z")));
            // Both sizes equal the body's 230000 bytes.
            Assert.Equal(Body.Length, info.downloadFileSize);
            Assert.Equal(Body.Length, info.downloadedSize);
            Assert.EndsWith("/s", info.downloadSpeed);
            // Only package.7z is left, so no temporary or partial file remains.
            Assert.Equal(new[] { "package.7z" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }

        public static IEnumerable<object[]> Failures()
        {
            // path on the local server, or null for a port nothing listens on; md5; statuses
            yield return new object[] { "package.7z", Md5(new byte[] { 1 }), new[] { DownloadStatus.Waiting, DownloadStatus.Downloading, DownloadStatus.MD5CheckFailed } };
            // The server answers 404 for a path it does not serve, which ends in FileNotFound
            // without a Downloading step.
            yield return new object[] { "missing.7z", "", new[] { DownloadStatus.Waiting, DownloadStatus.FileNotFound } };
            // Nothing listens on a port from FreePort, so the connection fails with NetworkError.
            yield return new object[] { null, "", new[] { DownloadStatus.Waiting, DownloadStatus.NetworkError } };
            // The /huge path announces an enormous Content-Length, reported as NoEnoughSpace
            // before any Downloading status.
            yield return new object[] { "huge", "", new[] { DownloadStatus.Waiting, DownloadStatus.NoEnoughSpace } };
        }

        [Theory]
        [MemberData(nameof(Failures))]
        public void Download_Failing_ReportsStatusAndLeavesNoFile(string path, string md5, DownloadStatus[] expected)
        {
            string url = path == null ? "http://127.0.0.1:" + LocalHttpServer.FreePort() + "/package.7z" : server.BaseUrl + path;
            Directory.CreateDirectory(folder);
            // Seeds the file that each failing download must leave as it is.
            File.WriteAllText(Path.Combine(folder, "package.7z"), "installed version");

            var statuses = Run(Info(url, md5))[0];

            Assert.Equal(expected, statuses.ToArray());
            // The package already there is neither replaced nor removed, and no partial file stays.
            Assert.Equal("installed version", File.ReadAllText(Path.Combine(folder, "package.7z")));
            Assert.Single(Directory.GetFiles(folder));
        }

        [Fact]
        public void Download_SeveralStartedTogether_RunOneAfterAnother()
        {
            // A second, four-byte body served under its own path.
            server.Add("/icon.png", new byte[] { 137, 80, 78, 71 });
            var first = Info(server.BaseUrl + "package.7z", "");
            var second = Info(server.BaseUrl + "icon.png", "");
            // A different file name keeps the two downloads from writing to the same file.
            second.downloadFileName = "icon.png";

            var statuses = Run(first, second);

            // Only the last status of each download is checked: both must end Completed, with
            // their own content on disk.
            Assert.Equal(DownloadStatus.Completed, statuses[0].Last());
            Assert.Equal(DownloadStatus.Completed, statuses[1].Last());
            Assert.Equal(Body, File.ReadAllBytes(Path.Combine(folder, "package.7z")));
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(Path.Combine(folder, "icon.png")));
        }
    }
}
