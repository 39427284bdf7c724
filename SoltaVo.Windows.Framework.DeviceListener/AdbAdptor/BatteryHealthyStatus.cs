/*
 * Battery health codes numbered 1 to 8 in order; an unset value of 0 matches no named member.
 */
namespace SoltaVo.Windows.Framework.DeviceListener.AdbAdptor
{
    public enum BatteryHealthyStatus
    {
        // 未知的健康状态（值为1）
        UnknowHealthState = 1,
        // 电池状况良好（值为2）
        Good,
        // 电池过热（值为3）
        OverHeat,
        // 电池没电（值为4）
        Dead,
        // 电池电压过高（值为5）
        OverVoltage,
        // 电池出现未知故障（值为6）
        UnknownFailure,
        // 电池温度过低（值为7）
        ColdBattery,
        // 未知的值（值为8）
        UnknownHealthValue 
    }



}
