/*
 * Contract for reading the devices that have ROMs and the ROMs belonging to one device; DeviceBll
 * implements it and BllFactory can resolve it.
 */
using System.Collections.Generic;
using LSAModel;

namespace LSABusiness.Business
{
    public interface IDevicebll
    {
        /// <summary>
        /// 获取LSAContext数据库中device表有rom的记录,根据“Model名称”和“HwCode”排序
        /// </summary>
        /// <returns>List<DeviceModel>数据集合</returns>
        List<DeviceModel> GetDevices();


        /// <summary>
        /// 根据机型查询rom
        /// </summary>
        /// <returns></returns>
         List<RomModel> GetRoms(DeviceModel device);
    }
}
