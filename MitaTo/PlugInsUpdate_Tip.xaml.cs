using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MitaTo.UpdateVersion;
using MitaTo.UpdateVersion.Model;
using SoltaVo.Windows.Framework.Log4Net;

namespace MitaTo
{
    /// <summary>
    /// Asks to download the selected plug-in: not installed yet (InstallFirst), a required new
    /// version (Force) or an optional one (Advice, which may be cancelled). The download button
    /// starts PluginUpdateWorker.DownloadVersion; PlugInPanel follows its status.
    /// </summary>
    public partial class PlugInsUpdate_Tip : UserControl
    {
        private TypeItems.PlugInsUpdateType tipType;

        public PlugInsUpdate_Tip()
        {
            InitializeComponent();
            BtnDownload.StrContent = Properties.Resources.PlugInsUpdateTip_Tip_DownloadButton;
            BtnCancel.StrContent = Properties.Resources.PlugInsUpdateTip_Tip_CancelButton;
            // The selection is captured once, as in PlugInsUpdate_InstallTip.
            TargetPlugInPanelModel = ApplcationClass.PlugInPanelModelCurrentSelected;
        }

        public PlugInPanelModel TargetPlugInPanelModel { get; set; }

        /// <summary>
        /// Only Advice offers Cancel.
        /// </summary>
        public TypeItems.PlugInsUpdateType TipType
        {
            get { return tipType; }
            set
            {
                tipType = value;
                switch (value)
                {
                    case TypeItems.PlugInsUpdateType.Force:
                        TbTip.Text = Properties.Resources.PlugInsUpdateTip_Tip_Force;
                        break;
                    case TypeItems.PlugInsUpdateType.InstallFirst:
                        TbTip.Text = Properties.Resources.PlugInsUpdateTip_Tip_InstallFirst;
                        break;
                    default:
                        TbTip.Text = Properties.Resources.PlugInsUpdateTip_Tip_Advice;
                        break;
                }
                BtnCancel.Visibility = value == TypeItems.PlugInsUpdateType.Advice ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private void BtnDownload_ButtonClick(object sender, EventArgs e)
        {
            if (TargetPlugInPanelModel == null || ApplcationClass.IsUpdatingPlug)
            {
                return;
            }
            PluginVersionModel pluginModel = UpdateManager.Instance.FindPluginVersionModelByPluginInfo(TargetPlugInPanelModel.TargetPluginInfo);
            if (pluginModel == null)
            {
                LogHelper.LogInstance.Error("PlugInsUpdate_Tip.BtnDownload_ButtonClick  < UpdateManager.Instance.FindPluginVersionModelByPluginInfo> Result is null");
                return;
            }
            // Blocks other selections until the download reports its end.
            ApplcationClass.IsUpdatingPlug = true;
            ThreadPool.QueueUserWorkItem(o =>
            {
                UpdateManager.Instance.PluginUpdateWorker.DownloadVersion(pluginModel);
            });
        }

        /// <summary>
        /// Keeps the installed version, as PlugInsUpdate_InstallTip's cancel does.
        /// </summary>
        private void BtnCancel_ButtonClick(object sender, EventArgs e)
        {
            TargetPlugInPanelModel.IsHasNewViserion = false;
            ApplcationClass.AddFreamElementToUI();
            ApplcationClass.PlugInPanelModelCurrentSelected.IsCancelUpdate = true;
            ApplcationClass.UpdateTip.ShowUpdateTipWindow();
        }
    }
}
