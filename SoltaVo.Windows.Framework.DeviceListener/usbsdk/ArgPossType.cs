/*
 * Two choices numbered 1 and 2; the default value 0 names neither.
 */
namespace SoltaVo.Windows.Framework.DeviceListener.usbsdk
{
    public enum ArgPossType
    {
        ByValue = 1,
        ByRef = 2
    }
}
