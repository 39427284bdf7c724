/*
 * Loads the plugin list on a background worker, then fills the list box from the update worker's
 * version-check result and drives the right-hand content area from the worker's check, download
 * and install events. Picking a list item slides a highlight rectangle from the old row to the new
 * one; when the slide ends, the item is marked checked and StartTargetPlugin closes the previous
 * plugin and shows either the plugin or an install or update tip. Shared flags on ApplcationClass
 * (IsUpdatingPlug, isAddPlugIning) block selection changes while work is under way.
 * lastSelectedIndex is both the animation's start row and the index restored when a change is
 * refused. A one-second timer copies download progress into the downloading view while a download
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.ComponentModel;
using MitaTo.UpdateVersion;
using System.Timers;
using System.IO;
using SoltaVo.Windows.Framework.UpdateVersion;
using SoltaVo.Windows.Framework.Log4Net;
using MitaTo.UpdateVersion.Model;
using SoltaVo.Windows.Framework.Unity;
using MitaTo.Business;
using SoltaVo.Windows.Framework.Download;
using MitaTo.UpdateVersion.Plugin;
using System.Resources;
using System.Media;
using System.Windows.Media.Animation;
using MitaTo.UserControls.CustomControls;

namespace MitaTo
{
    /// <summary>
    /// Interaction logic for PluginPanel.xaml
    /// </summary>
    public partial class PlugInPanel : UserControl
    {
        #region Private Properties
        /// <summary>
        /// 动画执行时间
        /// </summary>
        private double animationExcuteTimeSpane = 0.3;

        /// <summary>
        /// Pixel height of one list row, used to turn a row index into the highlight's Y offset;
        /// for example, index 2 gives 212.
        /// </summary>
        private int plugInPanelModelHeight = 106;
        /// <summary>
        /// Set only from the event data of an UnknownError version check.
        /// </summary>
        private List<PluginVersionModel> pluginVersionModelList;
        /// <summary>
        /// Runs only while a download is in progress: started on Downloading and stopped at the
        /// start of every download status event. Its ticks arrive on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer updateProgresstimer;
        /// <summary>
        /// Data from the latest download status event; the timer reads its sizes and speed from it.
        /// </summary>
        private PluginVersionModel newPluginVersionModel;
        /// <summary>
        /// Downloading view created on each Downloading status; the timer pushes percent and speed
        /// into it.
        /// </summary>
        private PlugInsUpdate_Download plugInsDownloading;
        /// <summary>
        /// Null until the first selection completes. After that it holds the row the highlight sits
        /// on and the index restored when a selection change is refused.
        /// </summary>
        private int? lastSelectedIndex = null;
        #endregion

        #region Constructor
        public PlugInPanel()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it uses listBoxMain from the XAML.
            InitializeSource();
        }
        #endregion

        #region Private Methods
        private void InitializeSource()
        {
            listBoxMain.SelectionChanged += new SelectionChangedEventHandler(listBoxMain_SelectionChanged);
            // Ticks every 1000 ms but stays disabled until a download reports Downloading.
            updateProgresstimer = new System.Timers.Timer(1000);
            updateProgresstimer.Elapsed += new ElapsedEventHandler(updateProgresstimer_Elapsed);
            updateProgresstimer.Enabled = false;
            // Loading the plugins waits for Loaded instead of running in the constructor.
            this.Loaded += new RoutedEventHandler(PlugInPanel_Loaded);
        }

        void PlugInPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // GetPlugIns runs on a worker thread. Because the worker is started from the UI
            // thread, RunWorkerCompleted returns to that thread and can clear the loading panel
            // directly.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object s, DoWorkEventArgs e1) =>
            {
                GetPlugIns();
            };
            bw.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs e1) =>
            {
                if (ApplcationClass.LoadPanel != null && ApplcationClass.LoadPanel.Children != null)
                {
                    ApplcationClass.LoadPanel.Children.Clear();
                }
            };
            bw.RunWorkerAsync();//启动异步操作
        }

        /// <summary>
        /// 开始执行，获取本地列表
        /// </summary>
        private void GetPlugIns()
        {
            // GetPlugIns runs on the worker thread, so clearing the list has to go through the
            // Dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                listBoxMain.Items.Clear();
            });
            // All handlers are attached before CheckVersion is called, so the check result and
            // later download or install events reach this control.
            PluginIconDownload.Instance.IconDownloadSuccessEvent += new EventHandler<PluginIconDownload.PluginIconDownloadArgs>(Instance_IconDownloadSuccessEvent);
            UpdateManager.Instance.InitializePluginVersionUpdate(MainWindowControl.Instance.AvailablePluginCatalogs);
            UpdateManager.Instance.PluginUpdateWorker.OnCheckVersionStatusChanged += new EventHandler<CheckVersionEventArgs>(PluginUpdateWorker_OnCheckVersionStatusChanged);
            UpdateManager.Instance.PluginUpdateWorker.OnDownloadStatusChanged += new EventHandler<DownloadStatusChangedArgs>(PluginUpdateWorker_OnDownloadStatusChanged);
            UpdateManager.Instance.PluginUpdateWorker.OnInstallStatusChanged += new EventHandler<VersionInstallEventArgs>(PluginUpdateWorker_OnInstallStatusChanged);
            // Starts the check; the result arrives in
            // PluginUpdateWorker_OnCheckVersionStatusChanged, which fills the list.
            UpdateManager.Instance.PluginUpdateWorker.CheckVersion();
        }

        /// <summary>
        /// 下载成功后，更改图标，更新界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Instance_IconDownloadSuccessEvent(object sender, PluginIconDownload.PluginIconDownloadArgs e)
        {
            // Finds the first list item whose plugin ID matches the downloaded icon and stops
            // there. Items with no TargetPluginInfo are skipped.
            foreach (var item in listBoxMain.Items)
            {
                if (((PlugInPanelModel)item).TargetPluginInfo != null && ((PlugInPanelModel)item).TargetPluginInfo.PluginID == e.DownloadModelforIcon.PluginID)
                {
                    // The icon file is expected in the shared plugin icon folder under the
                    // downloaded file name.
                    string strFilePath = System.IO.Path.Combine(ApplcationClass.PluginsIconFolderPath, e.DownloadModelforIcon.downloadFileName);
                    // The list is read on the event's thread, but the new image is set on the UI
                    // thread.
                    this.Dispatcher.Invoke(() =>
                        {
                            ((PlugInPanelModel)item).ucPicture = new BitmapImage(new Uri(strFilePath));
                        });
                    break;
                }
            }
        }

        /// <summary>
        /// 检查版本状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginUpdateWorker_OnCheckVersionStatusChanged(object sender, CheckVersionEventArgs e)
        {
            LogHelper.LogInstance.Info(this.GetType() + ".PluginUpdateWorker_OnCheckVersionStatusChanged: Begin...");
            // The whole status switch runs on the UI thread because it changes list items and
            // panels.
            this.Dispatcher.Invoke(() =>
            {
                LogHelper.LogInstance.Info(this.GetType() + ".PluginUpdateWorker_OnCheckVersionStatusChanged: CheckStatus:" + e.Status.ToString());
                // Any earlier no-network or server panel is hidden first, so only the current
                // status decides what is shown.
                ApplcationClass.HideCrashPanel();
                switch (e.Status)
                {
                    // Failed and NoNewVersionFound leave the list as it is.
                    case CheckVersionStatus.Failed:
                        break;
                    case CheckVersionStatus.NoNewVersionFound:
                        break;
                    // All three success statuses expect e.Data to be a List of PluginInfo and add
                    // one panel model per plugin, in list order.
                    case CheckVersionStatus.Success:
                    case CheckVersionStatus.SuccessNoParaChanged:
                    case CheckVersionStatus.SuccessUpdateAvail:
                        //显示给出
                        if (e.Data != null)
                        {
                            foreach (PluginInfo item in (e.Data as List<PluginInfo>))
                            {
                                var panelModel = new PlugInPanelModel();
                                // A new version is flagged only for installed plugins. For
                                // example, haveNewVersion true with Install false gives
                                // IsHasNewViserion false, and the plugin gets an install tip
                                // instead.
                                panelModel.IsInstall = item.Install;
                                if (item.haveNewVersion && item.Install)
                                    panelModel.IsHasNewViserion = true;
                                else
                                    panelModel.IsHasNewViserion = false;
                                panelModel.TargetPluginInfo = item;

                                listBoxMain.Items.Add(panelModel);
                            }
                            if (listBoxMain.Items.Count > 0)
                            {
                                // Selecting row 0 raises SelectionChanged. With lastSelectedIndex
                                // still null, ExecuteMoveAnimation calls Completed at once, so the
                                // first plugin opens without a slide.
                                listBoxMain.SelectedIndex = 0;
                            }
                        }
                        break;
                    // In this case e.Data is read as PluginVersionModel items, not PluginInfo.
                    case CheckVersionStatus.UnknownError:
                        if (e.Data != null)
                        {
                            this.pluginVersionModelList = (List<PluginVersionModel>)e.Data;
                        }
                        break;
                    // Network and server errors replace the content with an error panel; the list
                    // stays empty.
                    case CheckVersionStatus.ErrorNoNewWork:
                        ApplcationClass.ShowCrashPanel(new NoNetwork());
                        break;
                    case CheckVersionStatus.WebServerException:
                        ApplcationClass.ShowCrashPanel(new ServerNorespond());
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// 下载状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginUpdateWorker_OnDownloadStatusChanged(object sender, DownloadStatusChangedArgs e)
        {
            LogHelper.LogInstance.Info(this.GetType() + ".PluginUpdateWorker_OnDownloadStatusChanged: Begin...");
            this.Dispatcher.Invoke(() =>
            {
                // Events without data are ignored completely, so the timer keeps its previous
                // state.
                if (e.Data != null)
                {
                    // The timer is stopped first on every status; only the Downloading case starts
                    // it again, so Paused and Waiting freeze the progress display.
                    updateProgresstimer.Enabled = false;
                    newPluginVersionModel = e.Data as PluginVersionModel;
                    LogHelper.LogInstance.Info(this.GetType() + ".PluginUpdateWorker_OnDownloadStatusChanged: DownloadStatus:" + newPluginVersionModel.downloadStatus + " ; e.Data:" + e.Data);
                    switch (newPluginVersionModel.downloadStatus)
                    {
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.Paused:
                            break;
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.Downloading:
                            // Each Downloading event builds and shows a new downloading view, and
                            // the timer then feeds that view.
                            plugInsDownloading = new PlugInsUpdate_Download();
                            ApplcationClass.SetContentPresenterPlugin(plugInsDownloading);
                            updateProgresstimer.Enabled = true;
                            break;
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.Failed:
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.Canceled:
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.NetworkError:
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.ServerError:
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.FileNotFound:
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.Timeout:
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.UnknownError:
                            // Every failure clears IsUpdatingPlug so the list accepts selection
                            // changes again. The modal box blocks until closed, and then the
                            // content is reset.
                            ApplcationClass.IsUpdatingPlug = false;
                            MessageBox_Common messageBoxWindow = new MessageBox_Common(ApplcationClass.ApplcationStartWindow, TypeItems.MessageBoxType.OK,
                                          Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_DownloadFailed", System.Globalization.CultureInfo.CurrentCulture), "OK", "");
                            messageBoxWindow.ShowDialog();
                            ChangeUIAfterDownloadFailed();
                            break;
                        // An MD5 mismatch gets its own message text, then takes the same reset
                        // path as other failures.
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.MD5CheckFailed:
                            ApplcationClass.IsUpdatingPlug = false;
                            MessageBox_Common md5FailedMessageBox = new MessageBox_Common(ApplcationClass.ApplcationStartWindow, TypeItems.MessageBoxType.OK,
                                         Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_DownloadFailed_MD5CheckFailed", System.Globalization.CultureInfo.CurrentCulture), "OK", "");
                            md5FailedMessageBox.ShowDialog();
                            ChangeUIAfterDownloadFailed();
                            break;
                        // Lack of disk space gets its own message text, then takes the same reset
                        // path.
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.NoEnoughSpace:
                            ApplcationClass.IsUpdatingPlug = false;
                            MessageBox_Common noSpaceMessageBox = new MessageBox_Common(ApplcationClass.ApplcationStartWindow, TypeItems.MessageBoxType.OK,
                                         Properties.Resources.ResourceManager.GetString("PlugInsUpdateTip_DownloadFailed_NoEnoughSpace", System.Globalization.CultureInfo.CurrentCulture), "OK", "");
                            noSpaceMessageBox.ShowDialog();
                            ChangeUIAfterDownloadFailed();
                            break;
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.Completed:
                            // The install tip is built for the currently selected list item, not
                            // from the downloaded model.
                            ApplcationClass.IsUpdatingPlug = false;
                            //提示安装
                            PlugInsUpdate_InstallTip plugInsUpdate_InstallTip = new PlugInsUpdate_InstallTip();
                            PluginVersionModel pluginVersionModel = UpdateManager.Instance.FindPluginVersionModelByPluginInfo(ApplcationClass.PlugInPanelModelCurrentSelected.TargetPluginInfo);
                            // ForceType picks the Force or Advice tip; a plugin that is not
                            // installed gets InstallFirst instead, whatever ForceType says.
                            plugInsUpdate_InstallTip.TipType = pluginVersionModel.ForceType ? TypeItems.PlugInsUpdateType.Force : TypeItems.PlugInsUpdateType.Advice;
                            if (!ApplcationClass.PlugInPanelModelCurrentSelected.TargetPluginInfo.Install)//没有安装
                            {
                                plugInsUpdate_InstallTip.TipType = TypeItems.PlugInsUpdateType.InstallFirst;
                            }
                            ApplcationClass.SetContentPresenterPlugin(plugInsUpdate_InstallTip);
                            break;
                        // Waiting, like Paused, changes nothing and leaves the timer stopped.
                        case SoltaVo.Windows.Framework.Download.DownloadUnity.DownloadStatus.Waiting:
                            break;
                        default:
                            // Any status not listed above clears IsUpdatingPlug.
                            ApplcationClass.IsUpdatingPlug = false;
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// 显示下载或安装失败之后的页面
        /// </summary>
        private void ChangeUIAfterDownloadFailed()
        {
            //未安装，显示UC_PlugInUpdateTip
            if (!ApplcationClass.PlugInPanelModelCurrentSelected.IsInstall)
            {
                // A plugin that is not installed goes back to the install-first tip.
                ApplcationClass.SetContentPresenterPlugin(new PlugInsUpdate_Tip() { TipType = TypeItems.PlugInsUpdateType.InstallFirst });
            }
            else if (ApplcationClass.PlugInPanelModelCurrentSelected.IsHasNewViserion)//安装了，再改回有新版本提示
            {
                // An installed plugin with a pending update drops the new-version flag and sets
                // IsCancelUpdate, then loads the installed plugin. On later selections
                // StartTargetPlugin loads it directly and shows the update tip window. An
                // installed plugin with no pending update gets no change here.
                ApplcationClass.PlugInPanelModelCurrentSelected.IsHasNewViserion = false;
                ApplcationClass.PlugInPanelModelCurrentSelected.IsCancelUpdate = true;
                ApplcationClass.AddFreamElementToUI();
            }
        }

        /// <summary>
        /// 更新下载速度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void updateProgresstimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread. A file size of zero or less leaves percent at 0, so there is
            // no division by zero.
            double percent = 0;
            if (newPluginVersionModel.downloadFileSize > 0)
            {
                // Sizes are turned into doubles before dividing; for example, 512 of 2048 gives
                // 0.25, shown as 25. Values above 1 are clamped, so the bar never passes 100.
                percent = double.Parse(newPluginVersionModel.downloadedSize.ToString()) / double.Parse(newPluginVersionModel.downloadFileSize.ToString());
                if (percent > 1) percent = 1;
            }
            // The view's properties are set on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                plugInsDownloading.DownloadPercent = percent * 100;
                plugInsDownloading.StrDownloadSpeed = newPluginVersionModel.downloadSpeed;
            });
        }

        /// <summary>
        /// 插件状态开发后的回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginUpdateWorker_OnInstallStatusChanged(object sender, VersionInstallEventArgs e)
        {
            LogHelper.LogInstance.Info(this.GetType() + ".PluginUpdateWorker_OnInstallStatusChanged: Begin...");
            this.Dispatcher.Invoke(() =>
            {
                // A new installing view is made for every event and its animation is stopped. Only
                // the InProgress case starts the animation and shows the view.
                PlugInsUpdate_Installing plugInInstall = new PlugInsUpdate_Installing();
                LogHelper.LogInstance.Info(this.GetType() + ".PluginUpdateWorker_OnInstallStatusChanged: ServiceInstallStatus:" + e.Status.ToString());
                plugInInstall.StopAnimation();
                switch (e.Status)
                {
                    case ServiceInstallStatus.Failed:
                        ApplcationClass.SetContentPresenterPlugin(new PlugInsUpdate_Result() { UCResultType = PlugInsUpdate_Result.ResultType.Fail });
                        ApplcationClass.IsUpdatingPlug = false;
                        break;
                    case ServiceInstallStatus.FailedSizeNotEnough:
                        // For a disk-space failure, the update is marked as cancelled, so
                        // selecting this plugin later loads the installed version with the update
                        // tip window.
                        ApplcationClass.PlugInPanelModelCurrentSelected.IsHasNewViserion = false;
                        ApplcationClass.PlugInPanelModelCurrentSelected.IsCancelUpdate = true;
                        ApplcationClass.SetContentPresenterPlugin(new PlugInsUpdate_Result() { UCResultType = PlugInsUpdate_Result.ResultType.NotEnoughDesk });
                        ApplcationClass.IsUpdatingPlug = false;
                        break;
                    // This status marks the update as cancelled as well but shows the generic
                    // failure result.
                    case ServiceInstallStatus.FailedSizeNotEnoughCopy:
                        ApplcationClass.PlugInPanelModelCurrentSelected.IsHasNewViserion = false;
                        ApplcationClass.PlugInPanelModelCurrentSelected.IsCancelUpdate = true;
                        ApplcationClass.SetContentPresenterPlugin(new PlugInsUpdate_Result() { UCResultType = PlugInsUpdate_Result.ResultType.Fail });
                        ApplcationClass.IsUpdatingPlug = false;
                        break;
                    case ServiceInstallStatus.InProgress:
                        // IsUpdatingPlug is set to true only here. While it is true, selection
                        // changes are refused.
                        ApplcationClass.IsUpdatingPlug = true;
                        plugInInstall.ExecuteAnimation();
                        ApplcationClass.SetContentPresenterPlugin(plugInInstall);
                        break;
                    case ServiceInstallStatus.Success:
                        ApplcationClass.SetContentPresenterPlugin(new PlugInsUpdate_Result() { UCResultType = PlugInsUpdate_Result.ResultType.Success });
                        // After the success result is shown, the update data for the selected
                        // plugin is refreshed.
                        UpdateManager.Instance.UpdateDataAfterInstallSuccess(ApplcationClass.PlugInPanelModelCurrentSelected.TargetPluginInfo);
                        ApplcationClass.IsUpdatingPlug = false;
                        break;
                    default:
                        ApplcationClass.IsUpdatingPlug = false;
                        break;
                }
            });

        }

        /// <summary>
        /// 选择插件Panel发生变化后，显示动画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listBoxMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //如果插件界面正在加载，则不允许点击，且恢复插件选择状态。
            if (ApplcationClass.isAddPlugIning)
            {
                // This path reads lastSelectedIndex.Value, so it expects at least one selection to
                // have completed.
                e.Handled = false;
                LogHelper.LogInstance.Info(this.GetType() + ".listBoxMain_SelectionChanged: Plugin is adding....  TargetPluginName:" + ApplcationClass.PlugInPanelModelCurrentSelected.TargetPluginInfo.PluginName);
                if (listBoxMain.SelectedIndex != lastSelectedIndex.Value)
                {
                    // Setting the index back raises SelectionChanged again. In that nested call
                    // the indexes match, so no second message box appears.
                    listBoxMain.SelectedIndex = lastSelectedIndex.Value;
                    MessageBox_Common messageBoxWindow = new MessageBox_Common(ApplcationClass.ApplcationStartWindow, TypeItems.MessageBoxType.OK,
                         Properties.Resources.ResourceManager.GetString("AddPlugInBusyTip", System.Globalization.CultureInfo.CurrentCulture), "OK", "");
                    messageBoxWindow.ShowDialog();
                }
            }
            else if (ApplcationClass.IsUpdatingPlug)
            {
                e.Handled = false;
                // A running update blocks selection in the same way, with a different message.
                if (listBoxMain.SelectedIndex != lastSelectedIndex.Value)
                {
                    listBoxMain.SelectedIndex = lastSelectedIndex.Value;
                    MessageBox_Common messageBoxWindow = new MessageBox_Common(ApplcationClass.ApplcationStartWindow, TypeItems.MessageBoxType.OK,
                       Properties.Resources.ResourceManager.GetString("Plugin_Updating_Watting", System.Globalization.CultureInfo.CurrentCulture), "OK", "");
                    messageBoxWindow.ShowDialog();
                }
            }
            else
            {
                //取消上次ischeck
                foreach (PlugInPanelModel item in listBoxMain.Items)
                {
                    if (item.IsChecked)
                    {
                        item.IsChecked = false;
                        break;
                    }
                }
                ExecuteMoveAnimation();
            }
        }

        /// <summary>
        /// 执行源插件
        /// </summary>
        private void StartTargetPlugin()
        {
            // The selection is published on ApplcationClass; the download and install handlers act
            // on this item.
            ApplcationClass.PlugInPanelModelCurrentSelected = listBoxMain.SelectedItem as PlugInPanelModel;
            LogHelper.LogInstance.Info(this.GetType() + ".StartTargetPlugin() Start Add NewPlugin. PlugInModelName:" + ApplcationClass.PlugInPanelModelCurrentSelected.TargetPluginInfo.PluginName);

            //调用切换插件，无更新插件提示
            if (lastSelectedIndex != null && MainWindowControl.Instance.CanClose(ApplcationClass.LastSelectedPlugin))
            {
                MainWindowControl.Instance.ClosePlugin(ApplcationClass.LastSelectedPlugin);
            }
            else
            {
                // This handler is called on the UI thread, so Invoke runs the clear right away.
                this.Dispatcher.Invoke(() =>
                    {
                        ApplcationClass.SetContentPresenterPlugin(null);
                    });

            }

            // The update tip window is shown only for plugins whose update was cancelled.
            if (ApplcationClass.PlugInPanelModelCurrentSelected.IsCancelUpdate)
                ApplcationClass.UpdateTip.ShowUpdateTipWindow();
            else
                ApplcationClass.UpdateTip.HideUpdateTipWindow();

            PluginInfo targetPlugin = ApplcationClass.PlugInPanelModelCurrentSelected.TargetPluginInfo;
            // The plugin loads directly when it is installed and current, or when its update was
            // cancelled. Otherwise an install-first tip, or a Force or Advice update tip, takes
            // the content area.
            if (targetPlugin.Install && !targetPlugin.haveNewVersion)
            {
                ApplcationClass.AddFreamElementToUI();
            }
            else
            {
                if (ApplcationClass.PlugInPanelModelCurrentSelected.IsCancelUpdate)
                {
                    ApplcationClass.AddFreamElementToUI();
                }
                else
                {
                    if (!targetPlugin.Install)
                    {
                        PlugInsUpdate_Tip plugInTip = new PlugInsUpdate_Tip();
                        plugInTip.TipType = TypeItems.PlugInsUpdateType.InstallFirst;
                        ApplcationClass.SetContentPresenterPlugin(plugInTip);
                        // The tip paths clear IsUpdatingPlug so the list stays selectable.
                        ApplcationClass.IsUpdatingPlug = false;
                    }
                    else if (targetPlugin.haveNewVersion)
                    {
                        ApplcationClass.IsUpdatingPlug = false;
                        PluginVersionModel pluginVersionModel = UpdateManager.Instance.FindPluginVersionModelByPluginInfo(targetPlugin);
                        // If no version model is found, no tip is shown and the content stays
                        // cleared or closed.
                        if (pluginVersionModel != null)
                        {
                            PlugInsUpdate_Tip plugInTip = new PlugInsUpdate_Tip();
                            plugInTip.TipType = pluginVersionModel.ForceType ? TypeItems.PlugInsUpdateType.Force : TypeItems.PlugInsUpdateType.Advice;
                            ApplcationClass.SetContentPresenterPlugin(plugInTip);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 执行动画
        /// </summary>
        private void ExecuteMoveAnimation()
        {
            // With no earlier selection, or the same row again, there is nothing to slide, so the
            // plugin is shown at once.
            if (lastSelectedIndex == null || (lastSelectedIndex != null && lastSelectedIndex.Value == listBoxMain.SelectedIndex))
            {
                Completed(null, null);
                lastSelectedIndex = listBoxMain.SelectedIndex;
                return;
            }

            // Row indexes become pixel offsets; for example, moving from row 1 to row 3 slides
            // from 106 to 318 over 0.3 s.
            double start_y = lastSelectedIndex.Value * plugInPanelModelHeight;
            double end_y = listBoxMain.SelectedIndex * plugInPanelModelHeight;
            // The index is updated before the animation runs, so selection events during the slide
            // compare against the new row.
            lastSelectedIndex = listBoxMain.SelectedIndex;

            DoubleAnimation translateAni = new DoubleAnimation(start_y, end_y, new Duration(TimeSpan.FromSeconds(animationExcuteTimeSpane)));
            // The rectangle fades in almost at once, then fades out starting at 0.3 s, so it is
            // visible only while it slides.
            DoubleAnimation opacityAniDown = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.01)));
            DoubleAnimation opacityAniUp = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.01)));
            opacityAniDown.BeginTime = TimeSpan.FromSeconds(animationExcuteTimeSpane);

            // The plugin opens only when the fade-out ends, after the slide has finished.
            opacityAniDown.Completed += Completed;
            Storyboard.SetTarget(opacityAniUp, regAnimation);
            Storyboard.SetTargetProperty(opacityAniUp, new PropertyPath(Rectangle.OpacityProperty));
            Storyboard.SetTarget(opacityAniDown, regAnimation);
            Storyboard.SetTargetProperty(opacityAniDown, new PropertyPath(Rectangle.OpacityProperty));
            // regTran is attached so the path "(0).(1)" resolves to the Y of that
            // TranslateTransform.
            regAnimation.RenderTransform = regTran;
            Storyboard.SetTarget(translateAni, regAnimation);
            Storyboard.SetTargetProperty(translateAni, new PropertyPath("(0).(1)", Rectangle.RenderTransformProperty, TranslateTransform.YProperty));

            Storyboard storyboardGroup = new Storyboard();
            storyboardGroup.Children.Add(translateAni);
            storyboardGroup.Children.Add(opacityAniUp);
            storyboardGroup.Children.Add(opacityAniDown);
            // All three animations run together from one storyboard.
            storyboardGroup.Begin();
        }

        /// <summary>
        /// 选择动画结束后显示界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Completed(object sender, EventArgs e)
        {
            // Runs either directly or after the slide. It marks the selected row checked and then
            // opens its plugin.
            PlugInPanelModel item = listBoxMain.SelectedItem as PlugInPanelModel;
            item.IsChecked = true;
            StartTargetPlugin();
        }

        #endregion

        private void listBoxMain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key is marked handled, so no key press routed through this handler gets past
            // it.
            e.Handled = true;
        }
    }
}
