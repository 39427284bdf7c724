namespace SoltaVo.Windows.Framework.DeviceListener
{
    /// <summary>
    /// What a device listener reports; UsbSdkHelper maps the USB SDK's commands onto these.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// Members take implicit values in declaration order, from 0 for DownLoadDriverStart, so
        /// inserting or reordering one renumbers every later member.
        /// </summary>
        DownLoadDriverStart,
        DownLoadDriverProgress,
        InstallDriving,
        InstallDriveSuccess,
        InstallDriveFailed,
        WaitForDriverInstall,
        /// <summary>
        /// UsbSdkHelper raises this for three different commands, so a handler cannot tell them
        /// apart.
        /// </summary>
        DeviceNeedRestartSystem,
        OpenAdbDeviceDebugAlwayFail,
        DeviceADBUnAuth,
        InstallAppStart,
        InstallAppFailed,
        InstallAppSuccess,
        ReadAndroidInfoException,
        ConnectingDevice,
        CheckingAdbMode,
        CheckingAdbDriver,
        CheckingAdbConnecting,
        CheckingAdbDeviceStatus,
        CheckingApkInstall,
        CheckingApkStarting,
        CheckingApkVersion,
        CheckingLeSafeApkVersion,
        CheckingLePowerApkVersion,
        RestartAdbServerNotification,
        KillAdbServerFail,
        KillAdbServerFail_1,
        DeviceConnWifi,
        SwitchDevice,
        DeviceOnLine,
        DeviceOffLine,
        AndroidBadnessError
    }
}
