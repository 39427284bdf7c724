/*
 * Declares the device-solution business object as a partial class implementing IDeviceSolutionBll,
 * holding a DataAccessorHelper created in its constructor and its full class name for log
 * messages.
 */
using LSAModel;

namespace LSABusiness.BusinessImpl
{
    using LSADataAccess;
    using LSALogger;
    using Business;

    public partial class DeviceSolutionBll : IDeviceSolutionBll
    {
        //在构造函数中初始化数据库对象  
        DataAccessorHelper m_db = null;
        readonly string className = typeof(DeviceSolutionBll).FullName;

        /// <summary>
        ///  在构造函数中初始化数据库对象
        /// </summary>
        public DeviceSolutionBll()
        {
            if (m_db == null)
            {
                m_db = new DataAccessorHelper();
            }
        }


        
    }
}
