using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SoltaVo.Windows.Framework.DeviceListener.AdbAdptor
{
    /// <summary>
    /// The phone that adb sees: TakeSnapShot finds its serial number and reads its properties;
    /// every later command goes to it as "adb -s SN …".
    /// </summary>
    public class AdbDevice
    {
        private const string DEVICEINFOREADER_PACKAGE = "com.evritra.st.deviceinforeader";

        private const string DEVICEINFOREADER_SERVICE = DEVICEINFOREADER_PACKAGE + "/.DeviceInfoService";

        /// <summary>
        /// getprop of the phone, name to value.
        /// </summary>
        public Dictionary<string, string> Properties = new Dictionary<string, string>();

        public string SerialNumber { get; private set; }

        /// <summary>
        /// Takes the first phone that "adb devices" lists as ready, then reads its "[name]: [value]"
        /// properties.
        /// </summary>
        public void TakeSnapShot()
        {
            foreach (string line in ReadLines(AdbCmdRunner.ExecuteAdbCommand("devices", true)))
            {
                string[] columns = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length == 2 && columns[1] == "device")
                {
                    SerialNumber = columns[0];
                    break;
                }
            }

            Properties.Clear();
            foreach (string line in ReadLines(Execute(AdbCmdRunner.FormAdbShellCommand(false, "getprop", new string[0]), -1)))
            {
                Match property = Regex.Match(line, @"^\[(.*?)\]: \[(.*)\]");
                if (property.Success)
                {
                    Properties[property.Groups[1].Value] = property.Groups[2].Value;
                }
            }
        }

        public bool InstallApk(string apkPath, int timeout)
        {
            return Execute("install -r \"" + apkPath + "\"", timeout).Contains("Success");
        }

        public bool UninstallApk(string packageName, int timeout)
        {
            return Execute("uninstall " + packageName, timeout).Contains("Success");
        }

        /// <summary>
        /// The versionCode that dumpsys shows for the helper APK, or null when it is not installed.
        /// </summary>
        public string GetDeviceInfoReaderVersionCode()
        {
            string output = Execute(AdbCmdRunner.FormAdbShellCommand(false, "dumpsys", new string[] { "package", DEVICEINFOREADER_PACKAGE }), -1);
            Match versionCode = Regex.Match(output, @"versionCode=(\d+)");
            return versionCode.Success ? versionCode.Groups[1].Value : null;
        }

        /// <summary>
        /// Forwards the local port to the same port on the phone and starts the helper APK's
        /// service there, which serves one JSON message on it.
        /// </summary>
        public bool StartDeviceInfoReaderService(int port)
        {
            Execute("forward tcp:" + port + " tcp:" + port, -1);
            string output = Execute(AdbCmdRunner.FormAdbShellCommand(false, "am", new string[] { "startservice", "-n", DEVICEINFOREADER_SERVICE, "--ei", "port", port.ToString() }), -1);
            return !output.Contains("Error");
        }

        public void StopDeviceInfoReaderService(int port)
        {
            Execute(AdbCmdRunner.FormAdbShellCommand(false, "am", new string[] { "stopservice", "-n", DEVICEINFOREADER_SERVICE }), -1);
            Execute("forward --remove tcp:" + port, -1);
        }

        private string Execute(string command, int timeout)
        {
            string target = string.IsNullOrEmpty(SerialNumber) ? string.Empty : "-s " + SerialNumber + " ";
            return AdbCmdRunner.ExecuteAdbCommand(target + command, true, timeout);
        }

        private static IEnumerable<string> ReadLines(string text)
        {
            StringReader reader = new StringReader(text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                yield return line;
            }
        }
    }
}
