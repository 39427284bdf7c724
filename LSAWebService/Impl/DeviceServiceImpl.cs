/*
 * Implements the device contract by forwarding each call, with its arguments and results
 * unchanged, to a business-layer device object created through BllFactory.
 */
using LSAModel;
using LSAWebService.Contract;
using LSABusiness;
using LSABusiness.Business;
using System.Collections.Generic;

namespace LSAWebService.Impl
{
    public class DeviceServiceImpl : IDeviceService
    {
        /// <summary>
        /// Assigned only in the constructor; both operations read it.
        /// </summary>
        IDevicebll devicebll;
        public DeviceServiceImpl()
        {
            if (devicebll == null)
                devicebll = BllFactory.CreateInstance<IDevicebll>();
        }
        public List<DeviceModel> GetDevices()
        {
            return devicebll.GetDevices();
        }

        public List<RomModel> GetRoms(DeviceModel device)
        {
            return devicebll.GetRoms(device);
        }
    }
}
