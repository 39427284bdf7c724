/*
 * Collects the string keys that name shared services, grouped as static fields of the nested
 * ServiceName class.
 */
namespace MitaTo.Common
{
    public class LSAContext
    {
        public static class ServiceName
        {
            public static string LOGGER = "logger";
            public static string USBSDKHELPER = "UsbSdkHelper";
            public static string PLUGINSTARTINFO = "PluginStartupInfo";
            public static string ADBSERVICE = "AdbService";
        }
    }
}
