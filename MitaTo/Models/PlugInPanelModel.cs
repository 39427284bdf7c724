using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MitaTo.UpdateVersion.Model;

namespace MitaTo
{
    /// <summary>
    /// One row of PlugInPanel's list; the row template (Themes/CustomWindowBase.xaml) binds the
    /// name, the icon and the new-version mark, and every property raises PropertyChanged.
    /// </summary>
    public class PlugInPanelModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private PluginInfo targetPluginInfo;
        private ImageSource picture;
        private bool isInstall;
        private bool isHasNewViserion;
        private bool isChecked;
        private bool isCancelUpdate;

        public PluginInfo TargetPluginInfo
        {
            get { return targetPluginInfo; }
            set
            {
                targetPluginInfo = value;
                OnPropertyChanged("TargetPluginInfo");
                // An icon fetched at an earlier start is shown at once; PluginIconDownload only
                // reports the ones it fetches now.
                if (value != null && !string.IsNullOrEmpty(value.PluginIconPath))
                {
                    string iconFile = Path.Combine(ApplcationClass.PluginsIconFolderPath, Path.GetFileName(value.PluginIconPath.Replace('\\', '/')));
                    if (File.Exists(iconFile)) ucPicture = new BitmapImage(new Uri(iconFile));
                }
            }
        }

        /// <summary>
        /// The plug-in's icon once PluginIconDownload has fetched it; empty until then.
        /// </summary>
        public ImageSource ucPicture
        {
            get { return picture; }
            set { picture = value; OnPropertyChanged("ucPicture"); }
        }

        public bool IsInstall
        {
            get { return isInstall; }
            set { isInstall = value; OnPropertyChanged("IsInstall"); }
        }

        /// <summary>
        /// Shows the new-version mark on the row.
        /// </summary>
        public bool IsHasNewViserion
        {
            get { return isHasNewViserion; }
            set { isHasNewViserion = value; OnPropertyChanged("IsHasNewViserion"); }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        /// <summary>
        /// The user kept the installed version; the update tip window stays available.
        /// </summary>
        public bool IsCancelUpdate
        {
            get { return isCancelUpdate; }
            set { isCancelUpdate = value; OnPropertyChanged("IsCancelUpdate"); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
