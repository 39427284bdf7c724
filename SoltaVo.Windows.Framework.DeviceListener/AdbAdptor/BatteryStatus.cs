/*
 * Battery charge states numbered 1 to 5; the default value 0 matches no named member.
 */
namespace SoltaVo.Windows.Framework.DeviceListener.AdbAdptor
{
    public enum BatteryStatus
    {
       // 未知的电池状态（值为1）
        UnknownBatteryStatus = 1,
       // 正在充电（值为2）
        Charging,
       // 电池未在充电（值为3）
        NotCharging,
       // 电池已满电充电状态（值为4）
        Full,
       // 未知的值（值为5）
        UnknowBatteryValue = 5
    }


}
