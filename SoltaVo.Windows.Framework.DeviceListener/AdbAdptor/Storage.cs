using System;
using System.IO;
using SoltaVo.Windows.Framework.DeviceListener;

namespace SoltaVo.Windows.Framework.DeviceListener.AdbAdptor
{
    /// <summary>
    /// Storage
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// holder for static method
        /// </summary>
        public Storage() { }


        /// <summary>
        /// df prints this text when the path does not exist on the device. Seeing it ends the scan
        /// with no result.
        /// </summary>
        private static readonly string NO_PATH = "No such file or directory";

        /// <summary>
        /// Query and retrieve storage info
        /// </summary>
        /// <returns>StorageInfo</returns>
        public static StorageInfo GetStorageInfo()
        {
            StorageInfo storageInfo = new StorageInfo();

            // fetch internal storage path
            string command = AdbCmdRunner.FormAdbShellCommand(false, "echo", new string[] { "$EXTERNAL_STORAGE" });
            // The internal path is whatever $EXTERNAL_STORAGE echoes on the device. An empty reply
            // gives zero sizes for internal storage.
            string strInternalPath = AdbCmdRunner.ExecuteAdbCommand(command, true);

            // fetch internal storage information if does internal storage exist
            float fTotal = 0, fUsed = 0, fFree = 0;
            if (GetStorageInfoImpl(strInternalPath, ref fTotal, ref fUsed, ref fFree))
            {
                storageInfo.InternalStorageTotal = fTotal;
                storageInfo.InternalStorageUsed = fUsed;
                storageInfo.InternalStorageFree = fFree;
            }
            else
            {
                storageInfo.InternalStorageTotal = 0;
                storageInfo.InternalStorageUsed = 0;
                storageInfo.InternalStorageFree = 0;
            }

            // fetch external storage information
            if (GetStorageInfoImpl("/storage/sdcard1", ref fTotal, ref fUsed, ref fFree))
            {
                // fTotal, fUsed and fFree still hold the internal values at this point. A matching
                // line with too few columns leaves them as they were.
                storageInfo.ExternalStorageTotal = fTotal;
                storageInfo.ExternalStorageUsed = fUsed;
                storageInfo.ExternalStorageFree = fFree;
            }
            else
            {
                storageInfo.ExternalStorageTotal = 0;
                storageInfo.ExternalStorageUsed = 0;
                storageInfo.ExternalStorageFree = 0;
            }

            // set internal and external storage path
            storageInfo.InternalStoragePath = strInternalPath;
            // The external path is fixed, and it is reported even when df found nothing there.
            storageInfo.ExternalStoragePath = "/storage/sdcard1";

            return storageInfo;
        }

        /// <summary>
        /// Translate format size into decimal size
        /// </summary>
        private static float RestoreFromFormatSize(string formatSize)
        {
            // Digits and dots go to the number and everything else to the unit, so "145k" splits
            // into 145 and "k". "32m" gives 33554432, and "22g" gives 23622320128 (22 x 1024^3).
            string strNumric = string.Empty;
            string strAlpha = string.Empty;
            for (int i = 0; i < formatSize.Length; ++i)
            {
                int nWord = formatSize[i];
                if ((nWord >= '0' && nWord <= '9') || nWord == '.')
                    strNumric += (char)nWord;
                else
                    strAlpha += (char)nWord;
            }

            float fNumeric = 0f;
            try
            {
                // Text with no digits, such as "-", makes Parse throw, and the size then counts as
                // 0. df prints a dot as the decimal point whatever this machine's locale.
                fNumeric = float.Parse(strNumric, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                fNumeric = 0f;
            }

            strAlpha = strAlpha.ToLower();
            switch (strAlpha)
            {
                case "b":
                    return fNumeric;
                case "k":
                case "kb":
                    return fNumeric * 1024.0f;
                case "m":
                case "mb":
                    return fNumeric * 1024.0f * 1024.0f;
                case "g":
                case "gb":
                    return fNumeric * 1024.0f * 1024.0f * 1024.0f;
                // An unknown or missing unit leaves the number unscaled, so it is taken as bytes.
                default:
                    return fNumeric;
            }
        }

        /// <summary>
        /// Get storage information
        /// </summary>
        /// <param name="path">Storage path</param>
        /// <param name="total">Total size</param>
        /// <param name="used">Used size</param>
        /// <param name="free">Free size</param>
        private static bool GetStorageInfoImpl(string path, ref float total, ref float used, ref float free)
        {
            // A null or empty path returns false without calling adb.
            if (!string.IsNullOrEmpty(path))
            {
                string command = AdbCmdRunner.FormAdbShellCommand(false, "df", new string[] { path });
                string output = AdbCmdRunner.ExecuteAdbCommand(command, true);
                if (!string.IsNullOrEmpty(output))
                {
                    StringReader reader = new StringReader(output);
                    using (reader)
                    {
                        // format is : path    total-size  used-size  free-size  percent-usage mount-point
                        //           : total-size\used-size\free-size may be formated like 145k, 32m, 22g
                        string line = string.Empty;
                        while (reader.Peek() != -1)
                        {
                            line = reader.ReadLine();
                            // path does not exist on the device
                            if (line.Contains(NO_PATH))
                                break;

                            // find path
                            if (line.Contains(path) && !line.Contains("df"))
                            {
                                // Columns are [0] the path, [1] total, [2] used and [3] free. Each
                                // size is read only when at least one more column follows it.
                                string[] spliters = line.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if (spliters.Length > 2)
                                    total = RestoreFromFormatSize(spliters[1]);
                                if (spliters.Length > 3)
                                    used = RestoreFromFormatSize(spliters[2]);
                                if (spliters.Length > 4)
                                    free = RestoreFromFormatSize(spliters[3]);

                                // The first line that names the path and does not contain "df"
                                // wins. It counts as found even if no size column was read.
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
