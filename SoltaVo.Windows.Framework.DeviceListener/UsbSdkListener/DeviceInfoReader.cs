/*
 * Reads a device's IMEI, second IMEI and serial number through a helper APK. The constructor picks
 * a free local TCP port, and Initialize builds a loopback endpoint and a socket for it. Run then
 * makes sure the APK is at the needed version, starts its service with that port, reads one JSON
 * reply and uninstalls the APK. Initialize must be called before Run or Exit, because both use the
 * socket it creates.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.DeviceListener.AdbAdptor;
using SoltaVo.Windows.Framework.Services.Device;

namespace SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener
{
    public class DeviceInfoReader
    {
        /// <summary>
        /// Size of each read chunk in Receive; a longer reply is joined from several reads.
        /// </summary>
        private const int BUFFSIZE = 1024; 

        /// <summary>
        /// Ports come from MIN_PORT up to but not including MAX_PORT, because Random.Next excludes
        /// its upper bound, so the range is 22680 to 32679.
        /// </summary>
        private const int MIN_PORT = 22680; 
        private const int MAX_PORT = 32680;

        /// <summary>
        /// port of APK socket server
        /// </summary>
        private int port = 0;

        private IPEndPoint remoteServer = null;

        private Socket m_ClientSocket = null;

        public bool SocketConnected { get; private set; }

        /// <summary>
        /// Device
        /// </summary>
        private AndroidDevice Device { get; set; }

        /// <summary>
        /// adb-related services for Device
        /// </summary>
        private AdbDevice adbDevice { get; set; }

        DateTime dtCheckStart;
        private string strErrorLog = string.Empty;

        public DeviceInfoReader(AndroidDevice androidDevice, AdbDevice adbdevice)
        {
            // The port stays fixed for the life of this reader and is reused by
            // StartDeviceInfoReaderService, Receive and Exit, so all three refer to the same
            // service.
            port = PortChecker.GenerateAvailablePort(MIN_PORT, MAX_PORT);

            Device = androidDevice;
            adbDevice = adbdevice;
        }

        /// <summary>
        /// Create main socket instance and ready to receive data from device.
        /// </summary>
        public void Initialize()
        {
            remoteServer = new IPEndPoint(IPAddress.Parse("127.0.0.1"), port);

            m_ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            SocketConnected = false;
        }

        /// <summary>
        /// Create socket for DeviceReader.
        /// </summary>
        public DeviceReader_SN_IMEI Run()
        {
            // When this fails nothing was started, so no uninstall is attempted and null is
            // returned.
            if (PrepareEnvironment())
            {
                // Receive returns null after an error; the uninstall below runs either way.
                DeviceReader_SN_IMEI res = Receive();

                //after reciver message from DeviceInfoReader, unistall it
                adbDevice.UninstallApk("com.evritra.st.deviceinforeader", -1);

                return res;
            }

            return null;
        }

        private bool PrepareEnvironment()
        {
            string strCode = adbDevice.GetDeviceInfoReaderVersionCode();
            // The APK is installed when the device's version code is below
            // DEVICEINFOREADER_CURRENT_VERSION_CODE. With the constant at 1, a reported 0 or a
            // null string (which Convert.ToInt32 turns into 0) triggers an install, while 1 or
            // more skips it.
            if (ApkDeviceReader.Constants.DEVICEINFOREADER_CURRENT_VERSION_CODE > Convert.ToInt32(strCode))
            {
                if (!InstallDeviceInfoReaderAPK())
                    return false;
            }

            // start service in APK
            return adbDevice.StartDeviceInfoReaderService(port);
        }

        /// <summary>
        /// Looks for BaseDirectory\Recovery\DeviceInfoReader.apk and removes any installed copy
        /// first. It returns true only when InstallApk reports success; a missing file, a false
        /// result or a thrown exception all end at the error log and false.
        /// </summary>
        private bool InstallDeviceInfoReaderAPK()
        {
            // 获取RECOVERY文件夹位置
            string recoveryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ApkDeviceReader.Constants.RECOVERY_FOLDER);
            // 拼接DEVICEINFOREADER_APK_FILE的APK文件地址
            string filePath = Path.Combine(recoveryPath, ApkDeviceReader.Constants.DEVICEINFOREADER_APK_FILE);
            // 运行命令uninstall当前安卓上的apk文件
            adbDevice.UninstallApk("com.evritra.st.deviceinforeader", -1);
            //如果存在，再去安装
            if (File.Exists(filePath))
            {
                try
                {
                    //运行命令adb -s <SN> install filePath进行安装
                    if (adbDevice.InstallApk(filePath, -1))
                    {
                        LogHelper.LogInstance.Info(string.Format("Successfully install [MN:{0}][HWC:{1}][SN:{2}][APK:{3}]", Device.ModelName, Device.HWCode, Device.MobileSN, filePath));
                        return true;
                    }
                }
                catch
                {
                    LogHelper.LogInstance.Info(string.Format("Failed to install [MN:{0}][HWC:{1}][SN:{2}][APK:{3}]", Device.ModelName, Device.HWCode, Device.MobileSN, filePath));
                }
            }

            LogHelper.LogInstance.Error(string.Format("No apk can be installed to device [MN:{0}][HWC:{1}][SN:{2}]", Device.ModelName, Device.HWCode, Device.MobileSN));
            return false;
        }

        /// <summary>
        /// Disconnect socket with on device
        /// </summary>
        public void Exit()
        {
            // Disconnect is skipped when the socket is not connected, but the socket is always
            // closed and the service stop always sent.
            if (m_ClientSocket.Connected == true)
            {
                m_ClientSocket.Disconnect(false);
            }
            m_ClientSocket.Close();

            adbDevice.StopDeviceInfoReaderService(port);
        }

        /// <summary>
        /// Receive data from DeviceInfoReader.apk
        /// </summary>
        private DeviceReader_SN_IMEI Receive()
        {
            try
            {
                Console.WriteLine("connecting port:{0} ...", port);
                m_ClientSocket.Connect(remoteServer);
                Console.WriteLine("connected port:{0}.", port);

                // The body returns on its first pass, so this acts as a single check rather than a
                // loop.
                while (m_ClientSocket.Connected)
                {
                    int received = 0;
                    byte[] bytes = new byte[BUFFSIZE];
                    StringBuilder sb = new StringBuilder();
                    do
                    {
                        // The message ends when the peer closes (a read of 0); a short read may
                        // be only its first TCP segment.
                        received = m_ClientSocket.Receive(bytes, BUFFSIZE, SocketFlags.None);
                        sb.Append(Encoding.UTF8.GetString(bytes, 0, received));
                    }
                    while (received > 0);

                    // parse returns null for text that is not valid JSON for this type; keys named
                    // IMEI, IMEI2 and SN fill the matching properties.
                    DeviceReader_SN_IMEI dr = JSONHelper.parse<DeviceReader_SN_IMEI>(sb.ToString());

                    LogHelper.LogInstance.Info(
                        "SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener.Receive():" + sb.ToString());

                    return dr;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("DeviceInfoReader exit with exception: " + ex.ToString());
                // Exit closes the socket and stops the device service, so after an error this
                // reader needs a new Initialize before another Run.
                Exit();
            }

            return null;
        }
    }

    /// <summary>
    /// Holds the identifiers read back from the APK; DataContractJsonSerializer matches these
    /// public property names to the JSON keys.
    /// </summary>
    public class DeviceReader_SN_IMEI
    {
        public string IMEI { get; set; }
        public string IMEI2 { get; set; }
        public string SN { get; set; }

        public DeviceReader_SN_IMEI()
        {
        }
    }
}
