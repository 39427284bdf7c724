/*
 * Reads device and ROM records through a DataAccessorHelper created per instance, sorts them, and
 * maps each entity to its model with ReflectionModel.Convert, which copies same-named properties.
 * GetDevices feeds GetRoms: a caller picks a DeviceModel from the first list, and its ModelName
 * and HwCode select the matching ROMs. Each query logs a start and an end line tagged with the
 * full class name, and an exception skips the end line.
 */
using LSAModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LSABusiness.BusinessImpl
{
    using LSADataAccess;
    using Business;
     
    public class DeviceBll : IDevicebll
    {
        //在构造函数中初始化数据库对象  
        DataAccessorHelper m_db = null;
        readonly string className = typeof(DeviceBll).FullName;

        /// <summary>
        ///  在构造函数中初始化数据库对象
        /// </summary>
        public DeviceBll()
        {
            if (m_db == null)
            {
                m_db = new DataAccessorHelper();
            }
        }
        
        /// <summary>
        /// 获取LSAContext数据库中device表所有记录
        /// </summary>
        /// <returns></returns>
        public List<DeviceModel> GetDevices()
        {
            LSALogger.LogHelper.Instance.InfoFormat("{0}::GetDevices() Start",className);
 
            // Only devices with at least one related rom pass the filter, and the results sort by
            // ModelName, then HwCode.
            var deviceMode = from n in m_db.Select<device>(n => n.roms.Count() > 0, "roms")
                            orderby n.ModelName, n.HwCode
                            select n;

            List<DeviceModel> devices = ReflectionModel.Convert<device, DeviceModel>(deviceMode);

            LSALogger.LogHelper.Instance.InfoFormat("{0}::GetDevices() End", className);

            return devices;
        }

        
        
         
        /// <summary>
        /// 根据机型获取LSAContext数据库中rom表的记录
        /// </summary>
        /// <returns></returns>
        public List<RomModel> GetRoms(DeviceModel device) 
        {
            LSALogger.LogHelper.Instance.InfoFormat("{0}::GetRoms() Start", className);

            // A rom matches only when both ModelName and HwCode equal the device's, so device must
            // not be null.
            var romMode = from n in m_db.Select<rom>(n => n.ModelName.Equals(device.ModelName) && n.HwCode.Equals(device.HwCode))
                             orderby n.OperatorName, n.Version
                             select n;

            List<RomModel> roms = ReflectionModel.Convert<rom, RomModel>(romMode);

            LSALogger.LogHelper.Instance.InfoFormat("{0}::GetRoms() End", className);

            return roms;
        }

    }
}
