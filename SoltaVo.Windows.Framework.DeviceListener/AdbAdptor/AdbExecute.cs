namespace SoltaVo.Windows.Framework.DeviceListener.AdbAdptor
{
    /// <summary>
    /// The adb service that MitaTo registers for its plug-ins: runs one adb command line.
    /// </summary>
    public class AdbExecute
    {
        public string Execute(string arguments)
        {
            return AdbCmdRunner.ExecuteAdbCommand(arguments, true);
        }
    }
}
