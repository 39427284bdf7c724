/*
 * Finds which local TCP ports are taken and picks a free one. One IsPortInUse overload checks the
 * active TCP listeners through IPGlobalProperties. The other runs netstat in a hidden cmd.exe and
 * parses its output to get the owning process id. GenerateAvailablePort draws random ports until
 * the listener check reports one as free.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener
{
    public class PortChecker
    {
        public static bool IsPortInUse(int port)
        {
            bool inUse = false;

            // get specified port was used
            IPGlobalProperties ipGlobalProperty = IPGlobalProperties.GetIPGlobalProperties();
            // Only listening sockets are compared, so a port held by an established outgoing
            // connection counts as free here.
            IPEndPoint[] tcpListenerInfos = ipGlobalProperty.GetActiveTcpListeners();
            foreach (IPEndPoint endPoint in tcpListenerInfos)
            {
                if (endPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }

            // return result
            return inUse;
        }

        /// <summary>
        /// Does specified tcp port was used?
        /// </summary>
        /// <param name="port">Tcp port</param>
        /// <param name="pid">Process Id which was used the specified tcp port</param>
        public static bool IsPortInUse(int port, ref string pid)
        {
            if (0 > port && 65535 > port && pid != null)
            {
                return false;
            }

            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();

            // The trailing exit makes cmd.exe end, so StandardOutput reaches end of stream and the
            // read loop below stops.
            process.StandardInput.WriteLine("netstat -ano -p tcp");
            process.StandardInput.WriteLine("exit");

            String strResult = null;
            string strFind = ":" + port.ToString();
            while ((strResult = process.StandardOutput.ReadLine()) != null)
            {
                strResult = strResult.Trim();
                string[] arrResoult = strResult.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                if (arrResoult.Length == 5 && arrResoult[1].EndsWith(strFind) && arrResoult[4] != "0")
                {
                    pid = arrResoult[4];
                    process.Dispose();
                    return true;
                }
            }

            process.Dispose();
            return false;
        }

        /// <summary>
        /// Query which process was used the specifed tcp port
        /// </summary>
        /// <param name="port">tcp port</param>
        /// <returns>process id</returns>
        public static string GetProcessIdWhichUsedPort(int port)
        {
            // Stays empty when no netstat row matches the port.
            string strPid = string.Empty;

            IsPortInUse(port, ref strPid);

            return strPid;
        }

        private static System.Random random = new Random();

        /// <summary>
        /// generate available port within specified range
        /// </summary>
        /// <param name="min">min port</param>
        /// <param name="max">max port</param>
        /// <returns>available port</returns>
        public static int GenerateAvailablePort(int min, int max)
        {
            random = (random != null) ? random : (new Random());
            int nPort = 0;
            do
            {
                // Draws again until the port is absent from the active listener list. Nothing
                // holds the port after it is returned, so it is only known to be free at the
                // moment of the check.
                nPort = random.Next(min, max);
            } while (IsPortInUse(nPort));

            return nPort;
        }
    }
}
