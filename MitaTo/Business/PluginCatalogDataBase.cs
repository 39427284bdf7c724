/*
 * Keeps the plug-in catalog in one XML file through XmlSerializer. GetObject reads the whole file
 * and maps each stored record to a PluginVersionModel. UpdateObject maps the models back and
 * rewrites the whole file. Both methods hold the same per-instance lock, so a read and a write
 * through one instance never overlap. Errors are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MitaTo.UpdateVersion.Model;
using SoltaVo.Windows.Framework.Log4Net;

namespace MitaTo.Business
{
    /// <summary>
    /// The local plug-in store: the PluginCatalog XML file that lists the plug-ins this tool knows,
    /// with their installed versions.
    /// </summary>
    public class PluginCatalogDataBase : AbstractDataBase
    {
        /// <summary>
        /// Shared by all instances. The root type is PluginCatalog, whose Plugins array holds the
        /// records.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(PluginCatalog));
        /// <summary>
        /// Guards only this instance. A second instance on the same path takes its own lock.
        /// </summary>
        private readonly object fileLock = new object();
        private readonly string catalogFilePath;

        public PluginCatalogDataBase(string catalogFilePath)
        {
            this.catalogFilePath = catalogFilePath;
        }

        /// <summary>
        /// The stored records; an empty list when the file is missing or cannot be read.
        /// </summary>
        public override List<PluginVersionModel> GetObject()
        {
            lock (fileLock)
            {
                try
                {
                    // A missing file is not logged. Control falls through to the empty list, the
                    // same as a read error.
                    if (File.Exists(catalogFilePath))
                    {
                        using (FileStream stream = File.OpenRead(catalogFilePath))
                        {
                            PluginCatalog catalog = (PluginCatalog)serializer.Deserialize(stream);
                            // A catalog without a Plugins array also gives an empty list rather
                            // than null.
                            if (catalog.Plugins != null)
                            {
                                return catalog.Plugins.Select(ToVersionModel).ToList();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any open, read or parse error ends here. The caller then gets an empty list
                    // and cannot tell a broken file from an absent one.
                    LogHelper.LogInstance.Error("MitaTo.Business.PluginCatalogDataBase.GetObject: Read " + catalogFilePath + " Failed", ex);
                }
                return new List<PluginVersionModel>();
            }
        }

        /// <summary>
        /// Replaces the stored records with the given records; null is ignored.
        /// </summary>
        public override void UpdateObject(List<PluginVersionModel> records)
        {
            // Only null is skipped. An empty list still writes a catalog with no records.
            if (records == null)
            {
                return;
            }
            lock (fileLock)
            {
                try
                {
                    // ToArray takes a snapshot of the list before each record is mapped with
                    // ToCatalogPlugin.
                    PluginCatalog catalog = new PluginCatalog { Plugins = records.ToArray().Select(ToCatalogPlugin).ToArray() };
                    // GetFullPath gives a bare file name a directory part. CreateDirectory does
                    // nothing when the folder already exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(catalogFilePath)));
                    // File.Create truncates an existing file, so the new catalog fully replaces
                    // the old one.
                    using (FileStream stream = File.Create(catalogFilePath))
                    {
                        serializer.Serialize(stream, catalog);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogInstance.Error("MitaTo.Business.PluginCatalogDataBase.UpdateObject: Write " + catalogFilePath + " Failed", ex);
                }
            }
        }

        private static PluginVersionModel ToVersionModel(PluginCatalogPlugin plugin)
        {
            // The downloadUrl, MD5, size and file name come from differently named stored fields.
            // saveLocalPath is not stored at all; every read sets it to
            // ApplcationClass.PluginsPath.
            return new PluginVersionModel
            {
                PluginID = plugin.PluginID,
                VersionName = plugin.VersionName,
                Version = plugin.Version,
                downloadUrl = plugin.DownloadUrl,
                downloadMD5 = plugin.MD5,
                downloadFileSize = plugin.Size,
                downloadFileName = plugin.FileName,
                ForceType = plugin.ForceType,
                PluginAssemblyName = plugin.PluginAssemblyName,
                PluginIconPath = plugin.PluginIconPath,
                Description = plugin.Description,
                Bits = plugin.Bits,
                Install = plugin.Install,
                haveNewVersion = plugin.HaveNewVersion,
                saveLocalPath = ApplcationClass.PluginsPath
            };
        }

        /// <summary>
        /// The reverse of ToVersionModel. saveLocalPath has no field here, so it is dropped on
        /// write.
        /// </summary>
        private static PluginCatalogPlugin ToCatalogPlugin(PluginVersionModel model)
        {
            return new PluginCatalogPlugin
            {
                PluginID = model.PluginID,
                VersionName = model.VersionName,
                Version = model.Version,
                DownloadUrl = model.downloadUrl,
                MD5 = model.downloadMD5,
                Size = model.downloadFileSize,
                FileName = model.downloadFileName,
                ForceType = model.ForceType,
                PluginAssemblyName = model.PluginAssemblyName,
                PluginIconPath = model.PluginIconPath,
                Description = model.Description,
                Bits = model.Bits,
                Install = model.Install,
                HaveNewVersion = model.haveNewVersion
            };
        }
    }
}
