/*
 * Runs a downloaded update package through the IVersionInstall contract. It resolves the model's
 * file name under ApplcationClass.DownloadPath and launches it through the shell with elevation.
 * When it cannot launch, it clears ApplcationClass.IsUpdatingPlug. It raises
 * OnInstallStatusChanged only when an exception is caught.
 */
using System;
using System.IO;
using SoltaVo.Windows.Framework.UpdateVersion;
using MitaTo.UpdateVersion.Model;
using System.Diagnostics;
using System.Windows;
using MitaTo;

namespace MitaTo.UpdateVersion.Tool
{
    public class ToolInstall : IVersionInstall
    {
        public void Cancel()
        {
            
        }
        public void InstallVersion(object data)
        {
            try
            {
                // Null data returns at once, with no flag change and no event.
                if (data!=null)
                {
                    VersionModel versionModel = data as VersionModel;
                    if (versionModel == null)
                    {
                        ApplcationClass.IsUpdatingPlug = false;
                        return;
                    }
                    string filePath = Path.Combine(ApplcationClass.DownloadPath, versionModel.downloadFileName);
                    // Path.Combine returns a rooted file name unchanged and keeps "..\" segments,
                    // so this check stops names that point outside the download folder.
                    if (!IsInsideFolder(ApplcationClass.DownloadPath, filePath) || !File.Exists(filePath))
                    {
                        ApplcationClass.IsUpdatingPlug = false;
                        return;
                    }
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = filePath;
                    psi.UseShellExecute = true;
                    // With UseShellExecute the runas verb asks for elevation. If the user
                    // declines, Process.Start throws and control passes to the catch block.
                    psi.Verb = "runas";
                    Process.Start(psi);
                }
            }
            catch (Exception)
            {
                ApplcationClass.IsUpdatingPlug = false;
                // The earlier early returns clear the flag without raising this event.
                if (OnInstallStatusChanged != null)
                {
                    OnInstallStatusChanged(this, new VersionInstallEventArgs(ServiceInstallStatus.Failed));
                }
            }
        }

        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            // An empty base folder falls back to the current directory. The trailing separator
            // makes a root of C:\Dl reject C:\DlOld\a.exe, which a bare prefix test would accept.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(filePath);
            // The comparison ignores case, matching how Windows treats paths.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public event EventHandler<VersionInstallEventArgs> OnInstallStatusChanged;
    }
}
