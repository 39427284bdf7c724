/*
 * Checks Storage.GetStorageInfo against df output from the phone set up with Stubs.UsePhone. Sizes
 * with a K, M or G suffix, in either case, are converted to bytes, and missing paths give zero
 * sizes.
 */
using System.Globalization;
using System.Threading;
using SoltaVo.Windows.Framework.DeviceListener.AdbAdptor;
using Xunit;

namespace SoltaVo.Windows.Framework.DeviceListener.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// The df header line, written as a JSON string because it is spliced into the
        /// description's df array.
        /// </summary>
        private const string DfHeader = "\"Filesystem  Size  Used  Free  Blksize\"";

        /// <summary>
        /// Fractional sizes read the same on a machine whose locale writes a decimal comma.
        /// </summary>
        [Fact]
        public void SizesInKMAndGFromDfOfBothStorages()
        {
            // Worked sizes: 2G is 2×1024³ = 2147483648, 512M is 536870912, 1.5g is 1610612736, and
            // 1048576k is 1048576×1024 = 1073741824, the same as 1g.
            Stubs.UsePhone("\"serial\": \"D2SERIAL\", \"environment\": {\"EXTERNAL_STORAGE\": \"/storage/emulated/0\"}, \"df\": [" + DfHeader + ", "
                + "\"/storage/emulated/0  2G  512M  1.5g  4096\", \"/storage/sdcard1  1048576k  0  1g  32768\"]");

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal mark, so parsing "1.5" with the current
            // culture would not give 1.5; finally restores the earlier culture so later tests keep
            // theirs.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            StorageInfo storage;
            try
            {
                storage = Storage.GetStorageInfo();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("/storage/emulated/0", storage.InternalStoragePath);
            Assert.Equal(new float[] { 2147483648f, 536870912f, 1610612736f }, new[] { storage.InternalStorageTotal, storage.InternalStorageUsed, storage.InternalStorageFree });
            Assert.Equal("/storage/sdcard1", storage.ExternalStoragePath);
            Assert.Equal(new float[] { 1073741824f, 0f, 1073741824f }, new[] { storage.ExternalStorageTotal, storage.ExternalStorageUsed, storage.ExternalStorageFree });
        }

        /// <summary>
        /// No $EXTERNAL_STORAGE gives no internal path, and df's "No such file or directory" for
        /// the SD card ends its scan: both report zero sizes.
        /// </summary>
        [Fact]
        public void MissingPathsGiveZeroSizes()
        {
            // The only df line is /data, which matches neither storage path.
            Stubs.UsePhone("\"serial\": \"D2EMPTY\", \"df\": [" + DfHeader + ", \"/data  12G  3G  9G  4096\"]");

            StorageInfo storage = Storage.GetStorageInfo();

            Assert.Equal(string.Empty, storage.InternalStoragePath);
            Assert.Equal(new float[] { 0f, 0f, 0f, 0f, 0f, 0f }, new[] { storage.InternalStorageTotal, storage.InternalStorageUsed, storage.InternalStorageFree, storage.ExternalStorageTotal, storage.ExternalStorageUsed, storage.ExternalStorageFree });
            // The SD card path is reported even though df has no line for it.
            Assert.Equal("/storage/sdcard1", storage.ExternalStoragePath);
        }
    }
}
