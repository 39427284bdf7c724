using System;
using System.Threading;
using SoltaVo.Windows.Framework.DeviceListener;
using SoltaVo.Windows.Framework.DeviceListener.AdbAdptor;
using SoltaVo.Windows.Framework.DeviceListener.usbsdk;
using SoltaVo.Windows.Framework.Services.Device;

namespace DeviceListenerExample
{
    /// <summary>
    /// Watches a phone through the USB SDK library named on the command line: prints every device
    /// status, and the device and its storage when it comes online; ends when the events end.
    /// </summary>
    public class Program
    {
        private static volatile object printedDevice;

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: mono DeviceListenerExample.exe <path of the USB SDK library>");
                return 1;
            }

            AdbCmdRunner.RunPath = AppDomain.CurrentDomain.BaseDirectory;
            UsbSdkHelper watcher = UsbSdkHelper.Instance;
            watcher.Initialize(args[0]);
            watcher.DeviceStatusChanged += OnDeviceStatusChanged;

            try
            {
                // Returns when the library has played all its events.
                watcher.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine("The USB SDK library '{0}' could not be started: {1}", args[0], ex.Message);
                return 2;
            }

            // A device still online is printed once its SN and IMEI check has ended.
            bool initializeFinish = false;
            object device;
            while ((device = watcher.GetExistsDevice(ref initializeFinish)) != null && device != printedDevice)
            {
                Thread.Sleep(100);
            }

            watcher.Stop();
            return 0;
        }

        private static void OnDeviceStatusChanged(object sender, DeviceEventArgs e)
        {
            Console.WriteLine(e.Status == DeviceStatus.DownLoadDriverProgress ? e.Status + " " + e.Progress + "%" : e.Status.ToString());
            if (e.Status == DeviceStatus.DeviceOnLine)
            {
                AndroidDevice device = (AndroidDevice)e.Device;
                Console.WriteLine("  model {0}, hardware {1}, SN {2}, IMEI {3}", device.ModelName, device.HWCode, device.MobileSN, device.IMEI);
                StorageInfo storage = Storage.GetStorageInfo();
                Console.WriteLine("  internal {0}: total {1:N0}, used {2:N0}, free {3:N0} bytes", storage.InternalStoragePath, storage.InternalStorageTotal, storage.InternalStorageUsed, storage.InternalStorageFree);
                Console.WriteLine("  external {0}: total {1:N0}, used {2:N0}, free {3:N0} bytes", storage.ExternalStoragePath, storage.ExternalStorageTotal, storage.ExternalStorageUsed, storage.ExternalStorageFree);
                printedDevice = e.Device;
            }
        }
    }
}
