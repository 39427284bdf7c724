/*
 * Uninstalls a plug-in by recursively deleting its folder, named by plug-in ID, under
 * ApplcationClass.PluginsPath, and reports the outcome through OnUnInstallStatusChanged. The work
 * runs synchronously on the caller's thread. The folder is first resolved and checked to lie
 * inside the plug-ins folder. A path outside it, or any exception, is reported as Failed, and a
 * finished deletion is reported as IsRunning.
 */
using System;
using System.IO;
using SoltaVo.Windows.Framework.UpdateVersion;
using MitaTo.UpdateVersion.Model;

namespace MitaTo.UpdateVersion.Plugin
{
     /// <summary>
     ///     插件卸载服务类
     /// </summary>
     public class PluginUnInstall : IVersionUnInstall
     {
          /// <summary>
          ///     取消安装
          /// </summary>
          public void Cancel()
          {
          }

          /// <summary>
          ///     Res卸载状态改编事件处理
          /// </summary>
          public event EventHandler<VersionUnInstallEventArgs> OnUnInstallStatusChanged;

          /// <summary>
          ///     卸载最新的版本
          /// </summary>
          /// <param name="data">最新版本的信息</param>
          public void UnInstallVersion(object data)
          {
               // Null returns without raising an event. A non-null object of another type becomes
               // null below, and the exception that follows is reported as Failed.
               if (data == null)
               {
                    return;
               }
               var pluginModel = data as PluginVersionModel;
               try
               {
                    var pluginIDPath = Path.Combine(ApplcationClass.PluginsPath, pluginModel.PluginID);
                    if (!IsInsidePluginsPath(pluginIDPath))
                    {
                         FireUnInstallStatusChanged(new VersionUnInstallEventArgs(ServiceUnInstallStatus.Failed));
                         return;
                    }
                    // A folder that is already absent is not treated as an error, and IsRunning is
                    // still reported.
                    if (Directory.Exists(pluginIDPath))
                    {
                         Directory.Delete(pluginIDPath, true);
                    }
                    FireUnInstallStatusChanged(new VersionUnInstallEventArgs(ServiceUnInstallStatus.IsRunning));
               }
               catch (Exception)
               {
                    FireUnInstallStatusChanged(new VersionUnInstallEventArgs(ServiceUnInstallStatus.Failed));
               }
          }

          /// <summary>
          /// Uses the same rule as the installer's check: full paths are compared
          /// case-insensitively against the plug-ins folder plus a trailing separator, and an empty
          /// PluginsPath means the current directory.
          /// </summary>
          private static bool IsInsidePluginsPath(string path)
          {
               var basePath = Path.GetFullPath(string.IsNullOrEmpty(ApplcationClass.PluginsPath) ? "." : ApplcationClass.PluginsPath)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
               var fullPath = Path.GetFullPath(path);
               return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
          }

          /// <summary>
          ///     触发卸载状态改变事件
          /// </summary>
          /// <param name="e"></param>
          public void FireUnInstallStatusChanged(VersionUnInstallEventArgs e)
          {
               if (OnUnInstallStatusChanged != null)
               {
                    OnUnInstallStatusChanged(this, e);
               }
          }
     }
}
