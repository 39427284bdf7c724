using System.Collections.Generic;

namespace SoltaVo.Windows.Framework.Services.Device
{
    /// <summary>
    /// An Android phone as the device listeners hand it on: model name, hardware code, SN and
    /// IMEI, taken from its properties (adb getprop); SN and IMEI can be filled in later.
    /// </summary>
    public class AndroidDevice
    {
        public string ModelName { get; private set; }

        public string HWCode { get; private set; }

        public string MobileSN { get; private set; }

        public string IMEI { get; private set; }

        public void Initialize(ref Dictionary<string, string> properties)
        {
            ModelName = GetProperty(properties, "ro.product.model");
            HWCode = GetProperty(properties, "ro.hardware");
            MobileSN = GetProperty(properties, "ro.serialno");
            IMEI = GetProperty(properties, "gsm.imei");
        }

        public void ResetMobileSN(string mobileSN)
        {
            MobileSN = mobileSN;
        }

        public void ResetIMEI(string imei)
        {
            IMEI = imei;
        }

        private static string GetProperty(Dictionary<string, string> properties, string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : string.Empty;
        }
    }
}
