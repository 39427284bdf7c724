/*
 * Installs a downloaded plug-in package by running the bundled 7z.exe to extract it into a folder
 * named after the plug-in ID under ApplcationClass.PluginsPath, then deletes the package.
 * InstallVersion returns at once and does the work on a task, raising OnInstallStatusChanged with
 * Started, then with Finished or Error. Both the package path and the output folder are resolved
 * to full paths and rejected unless they lie inside the plug-ins folder. When extraction fails,
 * the shared ApplcationClass.IsUpdatingPlug flag is cleared.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.UpdateVersion;
using MitaTo.UpdateVersion.Model;

namespace MitaTo.UpdateVersion.Plugin
{
     /// <summary>
     ///     插件安装服务类
     /// </summary>
     public class PluginInstall : IVersionInstall
     {
          /// <summary>
          /// Set by ExecuteUnZip and read afterwards by InstallVersion to delete the package, so
          /// ExecuteUnZip must run before the deletion.
          /// </summary>
          private string zipPath = string.Empty;

          public event EventHandler<VersionInstallEventArgs> OnInstallStatusChanged;

          /// <summary>
          ///     取消安装
          /// </summary>
          public void Cancel()
          {
          }

          /// <summary>
          ///     安装最新的版本
          /// </summary>
          /// <param name="data">最新版本的信息</param>
          public void InstallVersion(object data)
          {
               // A null argument returns without raising any event.
               if (null == data)
               {
                    return;
               }
               Task.Factory.StartNew(() =>
               {
                    FireInstallStatusChanged(ServiceInstallStatus.Started);
                    
                    // A non-null argument of another type becomes null here. ExecuteUnZip then
                    // throws on its first member access, catches the exception and returns false,
                    // so the Error path is taken.
                    var pluginModel = data as PluginVersionModel;
                    //将混淆插件包进行解压到插件文件目录下
                    LogHelper.LogInstance.Info(
                         "MitaTo.PluginInstall.InstallVersion()  begin...");
                    if(ExecuteUnZip(pluginModel))
                    {
                         FireInstallStatusChanged(ServiceInstallStatus.Finished);
                         try
                         {
                                  // Finished has already been raised by this point, so a failed
                                  // deletion does not change the reported result.
                                  File.Delete(zipPath);
                         }
                         catch (Exception e)
                         {
                             ApplcationClass.IsUpdatingPlug = false;
                         }
                    }
                    else
                    {
                             ApplcationClass.IsUpdatingPlug = false;
                         LogHelper.LogInstance.Info(
                             "MitaTo.PluginInstall.InstallVersion() ExecuteUnZip Failed!");
                         FireInstallStatusChanged(ServiceInstallStatus.Error);
                    }
               });
          }

          /// <summary>
          /// 将混淆插件包进行解压到插件文件目录下
          /// </summary> 
          /// <param name="pluginModel"></param>
          /// <returns></returns>
          private bool ExecuteUnZip(PluginVersionModel pluginModel)
          {
               try
               {
                    string outPut;
                    using (var process = new Process())
                    {
                         var cmdFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"7z\\7z.exe");
                         zipPath = Path.Combine(ApplcationClass.PluginsPath, pluginModel.downloadFileName);
                         if (!IsInsidePluginsPath(zipPath))
                         {
                              LogHelper.LogInstance.Info("MitaTo.PluginInstall.ExecuteUnZip() ExecuteUnZip Failed, package path is outside the plugins folder!");
                              return false;
                         }
                         if(!File.Exists(cmdFilePath)|| !File.Exists(zipPath))
                         {
                              LogHelper.LogInstance.Info("MitaTo.PluginInstall.ExecuteUnZip() ExecuteUnZip Failed, Can not found 7z.exe!");
                              return false;
                         }
                         var outPath = Path.Combine(ApplcationClass.PluginsPath, pluginModel.PluginID);
                         if (!IsInsidePluginsPath(outPath))
                         {
                              LogHelper.LogInstance.Info("MitaTo.PluginInstall.ExecuteUnZip() ExecuteUnZip Failed, output path is outside the plugins folder!");
                              return false;
                         }
                         // The 7-Zip switches work as follows: x extracts with full paths, -y
                         // answers yes to prompts, -aoa overwrites existing files, -mmt enables
                         // multithreading and -o sets the output folder. For example, PluginID
                         // "abc" extracts into PluginsPath\abc.
                         var paras = "x \"" + zipPath + "\" -y -aoa -mmt -o\"" + outPath + "\"";
                         process.StartInfo.FileName = cmdFilePath;
                         process.StartInfo.Arguments = paras;
                         process.StartInfo.UseShellExecute = false;
                         process.StartInfo.RedirectStandardOutput = true;
                         process.StartInfo.CreateNoWindow = true;
                         process.Start();
                         // Reading all output before WaitForExit keeps the child process from
                         // blocking on a full output pipe.
                         outPut = process.StandardOutput.ReadToEnd();
                         process.WaitForExit();
                         LogHelper.LogInstance.Info("MitaTo.PluginInstall.ExecuteUnZip() Execute Result: " + outPut);

                         // Success is judged only from the text: any occurrence of "ok" in the
                         // 7-Zip output, in any case, counts as success, and the exit code is not
                         // read.
                         var isOk = outPut.ToLower().Contains("ok");
                         process.Close();
                         process.Dispose();
                         return isOk;
                    }
               }
               catch (Exception ex)
               {
                    LogHelper.LogInstance.Error(
                         "MitaTo.PluginInstall.ExecuteUnZip() errorCode:" + ex.ToString());
                    return false;
               }
          }

          /// <summary>
          /// Appending a separator to the base keeps a sibling folder such as Plugins2 from
          /// matching Plugins. With base C:\App\Plugins, C:\App\Plugins\x.zip passes, while
          /// C:\App\Plugins\..\x.zip resolves to C:\App\x.zip and fails. A path that resolves to
          /// the base folder itself without a trailing separator also fails. An empty PluginsPath
          /// means the current directory.
          /// </summary>
          private static bool IsInsidePluginsPath(string path)
          {
               var basePath = Path.GetFullPath(string.IsNullOrEmpty(ApplcationClass.PluginsPath) ? "." : ApplcationClass.PluginsPath)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
               var fullPath = Path.GetFullPath(path);
               return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
          }

          private void FireInstallStatusChanged(ServiceInstallStatus status)
          {
               // Raised from inside the install task, so handlers may run on a thread other than
               // the one that called InstallVersion.
               if (OnInstallStatusChanged != null)
               {
                    OnInstallStatusChanged(this, new VersionInstallEventArgs(status));
               }
          }
     }
}
