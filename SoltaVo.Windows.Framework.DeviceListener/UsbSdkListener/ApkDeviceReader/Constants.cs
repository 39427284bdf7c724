/*
 * Holds the version code, folder name and file name that DeviceInfoReader uses to decide whether
 * to install the helper APK and to find it.
 */
namespace SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener.ApkDeviceReader
{
    public class Constants
    {
        public static readonly int DEVICEINFOREADER_CURRENT_VERSION_CODE = 1;

        public static readonly string RECOVERY_FOLDER = "Recovery\\";

        public static readonly string DEVICEINFOREADER_APK_FILE     = "DeviceInfoReader.apk";
    }
}
