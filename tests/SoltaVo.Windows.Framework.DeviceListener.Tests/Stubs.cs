using System;
using System.IO;
using SoltaVo.Windows.Framework.DeviceListener.AdbAdptor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoltaVo.Windows.Framework.DeviceListener.Tests
{
    /// <summary>
    /// Points the library at the stand-ins in stubs/ (built by their Makefiles) and writes the
    /// phone that the adb stand-in answers for.
    /// </summary>
    internal static class Stubs
    {
        public static readonly string Root = FindStubs();

        public static readonly string UsbSdkLibrary = Path.Combine(Root, "usbsdk", "UsbSdk.dll");

        static Stubs()
        {
            AdbCmdRunner.RunPath = Path.Combine(Root, "adb");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "cmd") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Makes the phone behind adb the one described (JSON body without braces), with no state
        /// left from an earlier phone.
        /// </summary>
        public static void UsePhone(string description)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone.json");
            File.Delete(path + ".state");
            File.WriteAllText(path, "{" + description + "}");
            Environment.SetEnvironmentVariable("ADB_STUB_PHONE", path);
        }

        private static string FindStubs()
        {
            DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "stubs", "adb")))
            {
                folder = folder.Parent;
            }

            return Path.Combine(folder.FullName, "stubs");
        }
    }
}
