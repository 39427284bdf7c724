/*
 * Builds the list of available plugin versions from a JSON array fetched from
 * ApplcationClass.PluginNewVersionConfig, and passes updated lists on to the plugin data store.
 * GetData turns each array object into a PluginVersionModel by matching property names without
 * regard to case. It returns null when the fetch yields no array entries or when any step throws.
 * UpdateData forwards its argument to ApplcationClass.PluginDataBase.
 */
using System;
using System.Collections.Generic;
using MitaTo.UpdateVersion.Model;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.Unity;
using Newtonsoft.Json.Linq;
using SoltaVo.Windows.Framework.UpdateVersion;

namespace MitaTo.UpdateVersion.Plugin
{
    public class PluginVersionDataFromJson : IVersionData
    {
        /// <summary>
        /// GetData
        /// </summary>
        /// <returns>data</returns>
        public virtual object GetData()
        {
            List<PluginVersionModel> listPluginversion = new List<PluginVersionModel>();
            try
            {
                var json = GlobalFun.GetStringFromUrl(ApplcationClass.PluginNewVersionConfig);
                JArray jarray = JsonHelper.DeserializeJson2JArray(json);
                // A null or empty array falls through to return null rather than an empty list, so
                // callers must handle null.
                if (jarray != null && jarray.HasValues)
                {
                    // Each element is cast to JObject; a non-object element throws, and the catch
                    // turns that into a null result for the whole call.
                    foreach (JObject jobj in jarray)
                    {
                        PluginVersionModel appVersion = new PluginVersionModel();
                        // Every model gets the plugins folder as its save path before any JSON
                        // property is read.
                        appVersion.saveLocalPath = ApplcationClass.PluginsPath;
                        foreach (var item in jobj.Properties())
                        {
                            // Upper-casing the name makes matching case-insensitive, so both
                            // "pluginId" and "PluginID" fill PluginID. Property names not listed
                            // here are ignored.
                            switch (item.Name.ToUpper())
                            {
                                case "PLUGINID":
                                    appVersion.PluginID = item.Value.ToString();
                                    break;
                                case "VERSIONNAME":
                                    appVersion.VersionName = item.Value.ToString();
                                    break;
                                case "VERSION":
                                    appVersion.Version = item.Value.ToString();
                                    break;
                                case "VERSIONURL":
                                    appVersion.downloadUrl = item.Value.ToString();
                                    break;
                                case "MD5":
                                    appVersion.downloadMD5 = item.Value.ToString();
                                    break;
                                case "FORCETYPE":
                                    bool forceType = false;
                                    // TryParse leaves false on failure. A JSON true becomes "True"
                                    // through ToString and parses, while "1" or "yes" give false.
                                    bool.TryParse(item.Value.ToString(), out forceType);
                                    appVersion.ForceType = forceType;
                                    break;
                                case "SIZE":
                                    long size = 0;
                                    // Unparseable sizes become 0, so "12KB" yields 0, while a JSON
                                    // number such as 2048 parses to 2048.
                                    long.TryParse(item.Value.ToString(), out size);
                                    appVersion.downloadFileSize = size;
                                    break;
                                case "FILENAME":
                                    appVersion.downloadFileName = item.Value.ToString();
                                    break;
                                case "PLUGINASSEMBLYNAME":
                                    appVersion.PluginAssemblyName = item.Value.ToString();
                                    break;
                                case "PLUGINICONPATH":
                                    appVersion.PluginIconPath = item.Value.ToString();
                                    break;
                                case "DESCRIPTION":
                                    appVersion.Description = item.Value.ToString();
                                    break;
                                case "BITS":
                                    int bits = 0;
                                    int.TryParse(item.Value.ToString(), out bits);
                                    appVersion.Bits = bits;
                                    break;
                            }
                        }
                        listPluginversion.Add(appVersion);
                    }
                    return listPluginversion;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("MitaTo.UpdateVersion.Plugin.PluginVersionDataFromJson.GetData: Get Plugin Version Data Failed", ex);
            }
            return null;
        }

        /// <summary>
        /// UpdateData
        /// </summary>
        /// <param name="data">data</param>
        public void UpdateData(object data)
        {
            // The as cast turns any argument that is not a List<PluginVersionModel> into null
            // before it reaches UpdateObject.
            ApplcationClass.PluginDataBase.UpdateObject(data as List<PluginVersionModel>);
        }
    }
}
