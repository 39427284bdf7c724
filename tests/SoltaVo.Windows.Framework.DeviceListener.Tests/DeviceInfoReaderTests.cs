/*
 * Checks that DeviceInfoReader gets the serial number and both IMEIs through the helper APK.
 * ConnectPhone describes the phone with Stubs.UsePhone and takes an adb snapshot. Read then builds
 * an AndroidDevice from that snapshot's properties and runs the reader on it.
 */
using System;
using System.IO;
using SoltaVo.Windows.Framework.DeviceListener.AdbAdptor;
using SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener;
using SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener.ApkDeviceReader;
using SoltaVo.Windows.Framework.Services.Device;
using Xunit;

namespace SoltaVo.Windows.Framework.DeviceListener.Tests
{
    public class DeviceInfoReaderTests
    {
        /// <summary>
        /// A missing or old helper APK is installed first, a current one is used as it is; the
        /// APK is uninstalled once its message has been read.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("\"com.evritra.st.deviceinforeader\": 0")]
        [InlineData("\"com.evritra.st.deviceinforeader\": 1")]
        public void ReadsSnAndImeiFromTheHelperApk(string installedReader)
        {
            AdbDevice adbDevice = ConnectPhone(installedReader);

            DeviceReader_SN_IMEI message = Read(adbDevice);

            // The expected values are the serial and IMEIs written into the phone description by
            // ConnectPhone.
            Assert.Equal(new[] { "D3SERIAL", "356938035643809", "356938035643817" }, new[] { message.SN, message.IMEI, message.IMEI2 });
            // A null version code means the helper package is no longer installed after the read,
            // whichever of the three states it started in.
            Assert.Null(adbDevice.GetDeviceInfoReaderVersionCode());
        }

        [Fact]
        public void WithoutTheApkFileNothingIsRead()
        {
            // The reader looks for the APK in the recovery folder under the test's base directory.
            string apk = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.RECOVERY_FOLDER), Constants.DEVICEINFOREADER_APK_FILE);
            // Renaming the APK makes it missing for the reader; the finally block puts it back so
            // later tests can still install it.
            File.Move(apk, apk + ".away");
            try
            {
                Assert.Null(Read(ConnectPhone("")));
            }
            finally
            {
                File.Move(apk + ".away", apk);
            }
        }

        private static AdbDevice ConnectPhone(string installedReader)
        {
            // installedReader is spliced into the packages object: an empty string gives no
            // packages, and the other cases give the helper package with a version code.
            Stubs.UsePhone("\"serial\": \"D3SERIAL\", \"imei\": \"356938035643809\", \"imei2\": \"356938035643817\", "
                + "\"properties\": {\"ro.product.model\": \"K900\"}, \"packages\": {" + installedReader + "}");
            AdbDevice adbDevice = new AdbDevice();
            adbDevice.TakeSnapShot();
            return adbDevice;
        }

        private static DeviceReader_SN_IMEI Read(AdbDevice adbDevice)
        {
            AndroidDevice device = new AndroidDevice();
            // The properties come from the snapshot taken in ConnectPhone, so TakeSnapShot has to
            // run before this.
            device.Initialize(ref adbDevice.Properties);
            DeviceInfoReader reader = new DeviceInfoReader(device, adbDevice);
            // Initialize runs before Run; Run returns null when the APK file is missing.
            reader.Initialize();
            return reader.Run();
        }
    }
}
