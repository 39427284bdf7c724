/*
 * Fetches plugin version records through a WCF proxy and maps them into the local plugin version
 * model list that GetData returns. The proxy is created on first use and reused by later calls on
 * the same instance. Each record is copied field by field. The download file name is built from
 * the plugin key plus the extension of the server file path, and every entry gets
 * ApplcationClass.PluginsPath as its save location. A null or empty service result gives an empty
 * list rather than null.
 */
using SoltaVo.Windows.Framework.Download;
using SoltaVo.Windows.Framework.UpdateVersion.PluginVersion;
using MitaTo.UpdateVersion.Model;
using MitaTo.UpdateVersion.Proxy;
using LSAModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MitaTo.UpdateVersion.Plugin
{
    public class PluginVersionDataFromDb : PluginVersionDataFromJson
    {
        private UpdateVersionProxy m_updateVersionProxy;
        /// <summary>
        /// Builds the proxy on first access and keeps it in m_updateVersionProxy, so repeated
        /// GetData calls on one instance share a single client.
        /// </summary>
        private UpdateVersionProxy updateVersionProxy
        {
            get
            {
                if (m_updateVersionProxy == null)
                {
                    m_updateVersionProxy = new UpdateVersionProxy();
                }
                return m_updateVersionProxy;
            }
        }

        public override object GetData()
        {
            List<Model.PluginVersionModel> list = new List<Model.PluginVersionModel>();
            List<LSAModel.PluginVersionModel> serverVersions = updateVersionProxy.GetAllPlubinVersion();
            if (serverVersions != null && serverVersions.Count > 0)
            {
                    Model.PluginVersionModel apiPluginModel;
                    foreach (LSAModel.PluginVersionModel model in serverVersions)
                    {
                        apiPluginModel = new Model.PluginVersionModel
                        {
                            PluginID = model.PluginKey,
                            VersionName = model.Name,
                            Version = model.Version,
                            downloadUrl = model.FilePath,
                            downloadMD5 = model.MD5,
                            ForceType = model.IsForce,
                            downloadFileSize = model.FileSize,
                            downloadFileName = FileNameAnalysis(model.PluginKey, model.FilePath),
                            PluginAssemblyName = model.AssemblyPath,
                            PluginIconPath = model.IconUrl,
                            Description = model.ReleaseNotes,
                            saveLocalPath = ApplcationClass.PluginsPath
                        };
                        list.Add(apiPluginModel);
                }
            }
            return list;
        }

        /// <summary>
        /// Keeps the text from the last dot of the last path segment onward: key "Abc" with
        /// "files/abc.zip" gives "Abc.zip"; no dot in that segment gives "Abc"; null or empty path
        /// gives an empty string.
        /// </summary>
        private string FileNameAnalysis(string pluginkey, string pluginPath)
        {
            if (!string.IsNullOrEmpty(pluginPath))
            {
                int dotIndex = pluginPath.LastIndexOf('.');
                // The extension counts only when the last dot comes after the last slash or
                // backslash. With no separator, LastIndexOfAny returns -1, so any dot counts. For
                // key P1, "v1.2\pkg" gives "P1" because its only dot is in a folder name, while
                // "pkg.dll" gives "P1.dll".
                return pluginkey + (dotIndex > pluginPath.LastIndexOfAny(new[] { '/', '\\' }) ? pluginPath.Substring(dotIndex) : string.Empty);
            }
            else return string.Empty;
        }

        /// <summary>
        /// Prefixes a non-empty icon name with a WPF pack URI pointing into the
        /// Resource/PluginIcons folder of the MitaTo assembly. A null or empty name gives an empty
        /// string.
        /// </summary>
        private string IconAnalysis(string iconUrl)
        {
            if (!string.IsNullOrEmpty(iconUrl))
            {
                return "Pack://application:,,,/MitaTo;Component/Resource/PluginIcons/"+ iconUrl;
            }
            else return string.Empty;
        }
    }
}
