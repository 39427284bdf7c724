/*
 * WCF contract that lets remote callers fetch the device list and the ROMs for one device.
 */
using System.Collections.Generic;
using System.ServiceModel;
using LSAModel;

namespace LSAWebService.Contract
{
    [ServiceContract]
    public interface IDeviceService
    {
        [OperationContract]
        List<DeviceModel> GetDevices();

        [OperationContract]
        List<RomModel> GetRoms(DeviceModel device);
    }
}
