/*
 * Serves update checks by reading the newest tool version row and, for each plugin category, that
 * category's newest plugin version, where newest means the highest ID. Data comes through a
 * DataAccessorHelper created per instance. Failures are logged and turned into null results or
 * partly filled models instead of being thrown.
 */
using LSAModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LSABusiness.BusinessImpl
{
    using LSADataAccess;
    using LSALogger;
    using Business;

    /// <summary>
    /// 升级接口服务
    /// </summary>
    public class VersionUpdateBll : IVersionUpdateBll
    {
        readonly string className = typeof(VersionUpdateBll).FullName;

        //在构造函数中初始化数据库对象  
        DataAccessorHelper m_db = null;

        /// <summary>
        ///  在构造函数中初始化数据库对象  
        /// </summary>
        public VersionUpdateBll()
        {
            if (m_db == null)
            {
                m_db = new DataAccessorHelper();
            }
        }
         
        /// <summary>
        /// 获取最新的工具版本
        /// </summary> 
        /// <returns></returns>
        public ToolVersionModel GetLasterToolVersion()
        {
            // First throws when the version table is empty; the catch logs that and any other
            // failure and returns null, so callers must handle null.
            try
            {
                //取最新记录
                version version = m_db.Select<version>(n => true)
                    .OrderByDescending(n => n.ID).First();

                return ReflectionModel.Convert<version, ToolVersionModel>(version);
            }
            catch (Exception ex)
            {
                LSALogger.LogHelper.Instance.ErrorFormat("{0}::GetLasterToolVersion() Exception", className);
                LSALogger.LogHelper.Instance.Error(ex);
                return null;
            }
        }
       
         
        /// <summary>
        /// 获取所有插件的最新版本
        /// </summary>
        /// <returns></returns>  
        public List<PluginVersionModel> GetAllPlubinVersion()
        {
            // Loads every category, passing the name "plugin_version", which matches the category
            // collection that Convert reads.
            var categories = m_db.Select<plugin_category>(n => true, typeof(plugin_version).Name);

            // No categories gives null rather than an empty list.
            if (categories != null && categories.Count() > 0)
            {
                return Convert(categories);
            }
            
            return null;
        }

        /// <summary>
        /// Builds one model per category; category fields are always copied, and version fields
        /// only when a version is found.
        /// </summary>
        private List<PluginVersionModel> Convert(IEnumerable<plugin_category> data)
        {
            var list = new List<PluginVersionModel>();

            foreach (var item in data)
            {
                PluginVersionModel model = new PluginVersionModel();
                model.Name = item.Name;
                model.IconUrl = item.IconUrl;
                model.PluginKey = item.PluginKey.ToString();
                model.AssemblyPath = item.AssemblyPath;

                try
                {
                    // Highest ID wins, so versions with IDs 3, 7 and 5 give the one with ID 7. A
                    // category with no versions makes First throw; the catch logs it and the model
                    // is still added with only its category fields.
                    plugin_version version = item.plugin_version.OrderByDescending(n => n.ID).First();

                    if (version != null)
                    {

                        model.Version = version.Version;
                        model.FilePath = version.FilePath;
                        // Missing FileSize maps to 0 and missing IsForce maps to false.
                        model.FileSize = version.FileSize.HasValue ? version.FileSize.Value : 0;

                        model.IsForce = version.IsForce.HasValue ? version.IsForce.Value : false;

                        model.MD5 = version.MD5;
                        model.ReleaseDate = version.ReleaseDate;
                        model.ReleaseNotes = version.ReleaseNotes;

                    }
                }
                catch (Exception ex)
                {
                    LSALogger.LogHelper.Instance.ErrorFormat("{0}::Convert() Exception",className);
                    LSALogger.LogHelper.Instance.Error(ex);
                }
                
                list.Add(model);
            }

            return list;

        }

    }
}
