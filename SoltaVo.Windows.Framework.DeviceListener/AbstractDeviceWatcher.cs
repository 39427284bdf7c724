using System;
using System.Diagnostics;

namespace SoltaVo.Windows.Framework.DeviceListener
{
    /// <summary>
    /// Base of the device listeners: a device layer is loaded (Initialize), started and stopped,
    /// and every change it sees reaches the subscribers of DeviceStatusChanged.
    /// </summary>
    public abstract class AbstractDeviceWatcher
    {
        public event EventHandler<DeviceEventArgs> DeviceStatusChanged;

        public abstract void Initialize(Object args);

        public abstract void Start();

        public abstract void Stop();

        public abstract object GetExistsDevice(ref bool initializeFinish);

        protected void FireDevicestatusChanged(DeviceEventArgs e)
        {
            EventHandler<DeviceEventArgs> handler = DeviceStatusChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Ends every process of that name (without ".exe"); one that cannot be ended is skipped.
        /// </summary>
        public void KillAdbProcess(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                try
                {
                    process.Kill();
                    process.WaitForExit();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
