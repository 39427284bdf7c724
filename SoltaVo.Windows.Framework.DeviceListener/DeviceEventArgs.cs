using System;

namespace SoltaVo.Windows.Framework.DeviceListener
{
    /// <summary>
    /// One status change of the watched device: the driver download progress (percent) comes with
    /// DownLoadDriverProgress, the device with DeviceOnLine.
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
        public DeviceStatus Status { get; private set; }

        public int Progress { get; private set; }

        public object Device { get; private set; }

        public DeviceEventArgs(DeviceStatus status)
        {
            Status = status;
        }

        public DeviceEventArgs(DeviceStatus status, int progress) : this(status)
        {
            Progress = progress;
        }

        public DeviceEventArgs(DeviceStatus status, object device) : this(status)
        {
            Device = device;
        }
    }
}
