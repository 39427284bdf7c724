using System.Collections.Generic;
using MitaTo.UpdateVersion.Model;
using MitaTo.UpdateVersion.Plugin;
using MitaTo.UpdateVersion.Tool;
using SoltaVo.Windows.Framework.UpdateVersion;
using SoltaVo.Windows.Framework.UpdateVersion.PluginVersion;

namespace MitaTo.UpdateVersion
{
    /// <summary>
    /// Holds the update workers: the tool's (version check over the LSA web service, download,
    /// ToolInstall) with its periodic re-check, and the plug-ins' (PluginCheckVersion over
    /// PluginVersionDataFromDb, download, PluginInstall, PluginUnInstall).
    /// </summary>
    public class UpdateManager
    {
        private static readonly UpdateManager instance = new UpdateManager();

        private PluginCheckVersion pluginCheckVersion;

        /// <summary>
        /// Re-checks the tool version every ApplcationClass.ToolAutoPushInterval milliseconds once
        /// started.
        /// </summary>
        public readonly System.Timers.Timer toolAutoPush;

        private UpdateManager()
        {
            toolAutoPush = new System.Timers.Timer(ApplcationClass.ToolAutoPushInterval);
            toolAutoPush.Elapsed += (s, e) =>
            {
                if (ToolUpdateWorker != null) ToolUpdateWorker.CheckVersion();
            };
        }

        public static UpdateManager Instance
        {
            get { return instance; }
        }

        public VersionUpdateWorker ToolUpdateWorker { get; private set; }

        public VersionUpdateWorker PluginUpdateWorker { get; private set; }

        public void InitializeToolVersionUpdate()
        {
            ToolUpdateWorker = new VersionUpdateWorker(new ToolCheckVersion(), new PluginDownload(), new ToolInstall(), null);
        }

        /// <param name="pluginCatalogs">the plug-ins of the local store</param>
        public void InitializePluginVersionUpdate(List<PluginVersionModel> pluginCatalogs)
        {
            pluginCheckVersion = new PluginCheckVersion(new PluginVersionDataFromDb(), pluginCatalogs);
            PluginUpdateWorker = new VersionUpdateWorker(pluginCheckVersion, new PluginDownload(), new PluginInstall(), new PluginUnInstall());
            PluginUpdateWorker.OnInstallStatusChanged += PluginUpdateWorker_OnInstallStatusChanged;
        }

        public PluginVersionModel FindPluginVersionModelByPluginInfo(PluginInfo pluginInfo)
        {
            return pluginCheckVersion.FindPluginVersionModelByPluginInfo(pluginInfo);
        }

        public void UpdateDataAfterInstallSuccess(PluginInfo pluginInfo)
        {
            pluginCheckVersion.UpdateDataAfterInstallSuccess(pluginInfo);
        }

        /// <summary>
        /// A failed first install of the selected plug-in leaves a half unpacked folder; it is
        /// removed through the worker. A failed update keeps the installed files.
        /// </summary>
        private void PluginUpdateWorker_OnInstallStatusChanged(object sender, VersionInstallEventArgs e)
        {
            PlugInPanelModel selected = ApplcationClass.PlugInPanelModelCurrentSelected;
            if (e.Status == ServiceInstallStatus.Error && selected != null && !selected.TargetPluginInfo.Install)
            {
                PluginUpdateWorker.UnInstallVersion(FindPluginVersionModelByPluginInfo(selected.TargetPluginInfo));
            }
        }
    }
}
