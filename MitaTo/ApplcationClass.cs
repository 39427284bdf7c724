using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MitaTo.Business;
using SoltaVo.Windows.Framework.HostController;

namespace MitaTo
{
    /// <summary>
    /// Globals of the tool: the parts of the main window, the update state, the selected plug-in,
    /// and the paths and addresses read from the appSettings of the config file (relative paths
    /// are taken from the program folder).
    /// </summary>
    public class ApplcationClass
    {
        public static Window ApplcationStartWindow;
        public static ContentPresenter ContentPresenterPlugin;
        public static Grid CrashPanel;
        public static Grid LoadPanel;
        public static MenuPopupWindow menuPopupWin;
        public static UpdateTipWindow UpdateTip;

        /// <summary>
        /// True while the tool or a plug-in is downloaded or installed.
        /// </summary>
        public static volatile bool IsUpdatingPlug = false;
        public static volatile bool FrameHasNewVersion = false;
        /// <summary>
        /// True while a plug-in is being opened.
        /// </summary>
        public static volatile bool isAddPlugIning = false;

        public static PlugInPanelModel PlugInPanelModelCurrentSelected;
        public static AbstractPlugin LastSelectedPlugin;

        public static readonly string DownloadPath = SettingPath("DownloadPath", "Download");
        public static readonly string PluginsPath = SettingPath("PluginsPath", "Plugins");
        public static readonly string PluginsIconFolderPath = SettingPath("PluginsIconFolderPath", "Plugins\\Icons");
        public static readonly string PluginCatalogPath = SettingPath("PluginCatalogPath", "Plugins\\PluginCatalog.xml");
        /// <summary>
        /// Address of the JSON plug-in list read by PluginVersionDataFromJson.
        /// </summary>
        public static readonly string PluginNewVersionConfig = Setting("PluginNewVersionConfig", "http://127.0.0.1:8080/MitaTo/PluginVersion.json");
        /// <summary>
        /// Put in front of the tool's FilePath by CommonHelper.VersionDownloadUrlAnalysis.
        /// </summary>
        public static readonly string VersionDownloadUrlHeader = Setting("VersionDownloadUrlHeader", "http://127.0.0.1:8080/");

        /// <summary>
        /// Milliseconds between two automatic tool version checks (UpdateManager.toolAutoPush).
        /// </summary>
        public static readonly double ToolAutoPushInterval = double.Parse(Setting("ToolAutoPushInterval", "3600000"), CultureInfo.InvariantCulture);

        /// <summary>
        /// The local plug-in store (PluginCatalog XML file).
        /// </summary>
        public static readonly AbstractDataBase PluginDataBase = new PluginCatalogDataBase(PluginCatalogPath);

        public static void SetContentPresenterPlugin(object content)
        {
            if (ContentPresenterPlugin != null)
            {
                ContentPresenterPlugin.Content = content;
            }
        }

        /// <summary>
        /// Opens the selected plug-in in the content area.
        /// </summary>
        public static void AddFreamElementToUI()
        {
            if (PlugInPanelModelCurrentSelected != null)
            {
                LastSelectedPlugin = MainWindowControl.Instance.OpenPlugin(PlugInPanelModelCurrentSelected.TargetPluginInfo);
            }
        }

        /// <summary>
        /// Lays the network or server error view over the content area.
        /// </summary>
        public static void ShowCrashPanel(UIElement crashView)
        {
            if (CrashPanel != null)
            {
                CrashPanel.Children.Clear();
                CrashPanel.Children.Add(crashView);
                CrashPanel.Visibility = Visibility.Visible;
            }
        }

        public static void HideCrashPanel()
        {
            if (CrashPanel != null)
            {
                CrashPanel.Children.Clear();
                CrashPanel.Visibility = Visibility.Collapsed;
            }
        }

        private static string Setting(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private static string SettingPath(string key, string defaultValue)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting(key, defaultValue));
        }
    }
}
