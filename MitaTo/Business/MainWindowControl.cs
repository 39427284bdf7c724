using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using MitaTo.Common;
using MitaTo.UpdateVersion.Model;
using SoltaVo.Windows.Framework.HostController;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.Unity;

namespace MitaTo.Business
{
    /// <summary>
    /// The plug-in host: opens plug-in assemblies into the content area through the
    /// HostController contract, closes them, and tells whether they may be closed.
    /// </summary>
    public class MainWindowControl
    {
        private static readonly MainWindowControl instance = new MainWindowControl();

        /// <summary>
        /// Open plug-ins with the element each one shows.
        /// </summary>
        private readonly Dictionary<AbstractPlugin, object> openPlugins = new Dictionary<AbstractPlugin, object>();

        public event EventHandler<PluginErrorEventArgs> OnPluginError;

        private MainWindowControl()
        {
        }

        public static MainWindowControl Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The plug-ins of the local store (PluginCatalog file).
        /// </summary>
        public List<PluginVersionModel> AvailablePluginCatalogs
        {
            get { return ApplcationClass.PluginDataBase.GetObject(); }
        }

        /// <summary>
        /// False while an open plug-in runs work that must not be broken off (flashing a phone).
        /// </summary>
        public bool CanExit
        {
            get
            {
                lock (openPlugins)
                {
                    return openPlugins.Keys.All(plugin => plugin.CanClose);
                }
            }
        }

        public bool CanClose(AbstractPlugin plugin)
        {
            return plugin != null && plugin.CanClose;
        }

        public bool IsExecuteWork(AbstractPlugin plugin)
        {
            return plugin != null && plugin.IsExecuteWork;
        }

        /// <summary>
        /// Opens the plug-in at pluginInfo.PluginFullAssemblyPath (the first concrete AbstractPlugin
        /// type in it) and shows it; a plug-in already open is shown again. Gives null when it
        /// cannot be loaded.
        /// </summary>
        public AbstractPlugin OpenPlugin(PluginInfo pluginInfo)
        {
            AbstractPlugin plugin = null;
            ApplcationClass.isAddPlugIning = true;
            try
            {
                object shownElement = null;
                lock (openPlugins)
                {
                    plugin = openPlugins.Keys.FirstOrDefault(p => p.pluginInfo != null && p.pluginInfo.PluginID == pluginInfo.PluginID);
                    if (plugin != null) shownElement = openPlugins[plugin];
                }
                if (plugin != null)
                {
                    ApplcationClass.SetContentPresenterPlugin(shownElement);
                    return plugin;
                }
                Assembly assembly = Assembly.LoadFrom(pluginInfo.PluginFullAssemblyPath);
                Type pluginType = assembly.GetTypes().First(t => typeof(AbstractPlugin).IsAssignableFrom(t) && !t.IsAbstract);
                plugin = (AbstractPlugin)Activator.CreateInstance(pluginType);
                plugin.pluginInfo = pluginInfo;
                plugin.PluginError += this.FirePluginError;
                // The plug-in looks up its startup info under this name while it opens.
                ContainerManager.Instance.RegisterService(LSAContext.ServiceName.PLUGINSTARTINFO, pluginInfo);
                object element = plugin.Open();
                lock (openPlugins)
                {
                    openPlugins[plugin] = element;
                }
                ApplcationClass.SetContentPresenterPlugin(element);
                LogHelper.LogInstance.Info("MitaTo.Business.MainWindowControl.OpenPlugin: Opened " + pluginInfo.PluginFullAssemblyPath);
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("MitaTo.Business.MainWindowControl.OpenPlugin: Open " + pluginInfo.PluginFullAssemblyPath + " Failed", ex);
                AbstractPlugin failedPlugin = plugin;
                plugin = null;
                if (failedPlugin != null)
                {
                    this.FirePluginError(failedPlugin, new PluginErrorEventArgs(failedPlugin, ex));
                }
            }
            finally
            {
                ApplcationClass.isAddPlugIning = false;
            }
            return plugin;
        }

        /// <summary>
        /// Closes the plug-in and takes its element out of the content area.
        /// </summary>
        public void ClosePlugin(AbstractPlugin plugin)
        {
            if (plugin == null)
            {
                return;
            }
            object element;
            lock (openPlugins)
            {
                openPlugins.TryGetValue(plugin, out element);
                openPlugins.Remove(plugin);
            }
            plugin.PluginError -= this.FirePluginError;
            try
            {
                plugin.Close();
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("MitaTo.Business.MainWindowControl.ClosePlugin: Close Plugin Failed", ex);
            }
            if (element != null && ApplcationClass.ContentPresenterPlugin != null && ApplcationClass.ContentPresenterPlugin.Content == element)
            {
                ApplcationClass.SetContentPresenterPlugin(null);
            }
            if (ApplcationClass.LastSelectedPlugin == plugin)
            {
                ApplcationClass.LastSelectedPlugin = null;
            }
        }

        /// <summary>
        /// Closes every open plug-in before the tool exits.
        /// </summary>
        public void Dispose()
        {
            List<AbstractPlugin> plugins;
            lock (openPlugins)
            {
                plugins = openPlugins.Keys.ToList();
            }
            foreach (AbstractPlugin plugin in plugins)
            {
                ClosePlugin(plugin);
            }
        }

        /// <summary>
        /// A plug-in may report its error from any thread; the handlers show a message, so they
        /// run on the UI thread.
        /// </summary>
        private void FirePluginError(object sender, PluginErrorEventArgs e)
        {
            EventHandler<PluginErrorEventArgs> handler = OnPluginError;
            if (handler != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => handler(sender, e)));
            }
        }
    }
}
