using System;
using SoltaVo.Windows.Framework.DeviceListener;
using SoltaVo.Windows.Framework.DeviceListener.usbsdk;
using SoltaVo.Windows.Framework.Log4Net;

namespace MitaTo
{
    /// <summary>
    /// The USB listener the main window starts and the release of it on exit.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The USB listener (UsbSdkHelper); registered as a service for the plug-ins.
        /// </summary>
        private AbstractDeviceWatcher deviceWatcher = UsbSdkHelper.Instance;

        /// <summary>
        /// Runs on a task after the plug-ins are closed: stops the USB listener, then ends the
        /// process. If this stalls, the armed timer ends it after 5 s.
        /// </summary>
        private void Dispose(System.Timers.Timer disposeTimer)
        {
            try
            {
                this.deviceWatcher.Stop();
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("MitaTo.MainWindow.Dispose: Stop UsbSdkListener Failed", ex);
            }
            disposeTimer.Enabled = false;
            Environment.Exit(0);
        }
    }
}
